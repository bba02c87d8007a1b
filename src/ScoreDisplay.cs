/*
 * Pops up a score text and animates its vertical scale and alpha with two time-based curves, then
 * deactivates itself when the alpha curve runs out.
 */
using UnityEngine;

public class ScoreDisplay : MonoBehaviour {
    public exTimebasedCurve yScaleCurve;
    public exTimebasedCurve alphaCurve;

    exSpriteFont spfont;
    /// <summary>
    /// The starting Y scale is kept so the curve scales relative to the prefab size, not to 1.
    /// </summary>
    float origYScale = 1f;

    private void Awake() {
        spfont = GetComponent<exSpriteFont>();
        origYScale = spfont.transform.localScale.y;
    }

    private void OnEnable() {
        spfont.enabled = true;
    }

    private void OnDisable() {
        spfont.enabled = false;
    }

    private void Update() {
        float newYScale = yScaleCurve.Step();
        float newAlpha = alphaCurve.Step();
        spfont.color = new Color(spfont.color.r, spfont.color.g, spfont.color.b, newAlpha);
        spfont.transform.localScale = new Vector3(spfont.transform.localScale.x, origYScale * newYScale, spfont.transform.localScale.z);
        if (alphaCurve.IsTimeUp()) {
            Finish();
        }
    }

    public void ShowScore(string _score) {
        gameObject.SetActive(true);
        spfont.text = _score;
        Color color = spfont.color;
        // Alpha starts at 0 so nothing is visible before the alpha curve's first step.
        color.a = 0f;
        spfont.color = color;
        yScaleCurve.Start();
        alphaCurve.Start();
        enabled = true;
    }

    private void Finish() {
        enabled = false;
        gameObject.SetActive(false);
    }
}
