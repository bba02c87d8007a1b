/*
 * Shows or hides a group of sprites as a warning and pulses their alpha with a curve while shown.
 */
using UnityEngine;

public class SpawnIndicator : MonoBehaviour {
    public exSprite[] sprites;
    public exTimebasedCurve alphaCurve;

    bool isShowing = false;

    private void Awake() {
        ShowSprites(false);
    }

    public void ShowIndicator() {
        if (!isShowing) {
            // The curve restarts only on the change from hidden to shown, so repeated calls each
            // frame do not reset the pulse.
            alphaCurve.Start(true);
            isShowing = true;
            ShowSprites(true);
        }
    }

    private void ShowSprites(bool _show) {
        for (int i = 0; i < sprites.Length; ++i) {
            sprites[i].enabled = _show;
        }
    }

    public void HideIndicator() {
        isShowing = false;
        ShowSprites(false);
    }

    private void UpdateSpritesAlpha(float _alpha) {
        // The first sprite's colour is applied to all sprites with the new alpha, so the array
        // needs at least one entry.
        Color color = sprites[0].color;
        color.a = _alpha;
        for (int i = 0; i < sprites.Length; ++i) {
            sprites[i].color = color;
        }
    }

    private void LateUpdate() {
        if (isShowing) {
            float alpha = alphaCurve.Step();
            UpdateSpritesAlpha(alpha);
        }
    }
}
