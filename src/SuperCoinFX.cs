/*
 * Plays the super coin animation timed to the board's disappear duration and deactivates the
 * object when the animation's end callback fires.
 */
using UnityEngine;

public class SuperCoinFX : MonoBehaviour {
    void OnEnable() {
    }

    void OnDisable() {
        animation.Stop();
    }

    public void PlaySuperCoinFX() {
        Board board = GameStage.inst.board;
        AnimationState animState = animation["superCoin"];
        // The playback speed is scaled to disappearDuration: at 0.2 s the clip plays at speed 2.
        animState.speed = 0.4f / board.disappearDuration;
        animation.Play("superCoin");
    }

    void OnSuperCoinFXEnd() { // callback
        Finish();
    }

    private void Finish() {
        enabled = false;
        gameObject.SetActive(false);
    }
}
