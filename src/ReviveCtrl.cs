/*
 * Shows a timed revive offer priced in diamonds. ShowRevive brings the panel to the origin and
 * starts a countdown, LateUpdate drains the timer bar and cancels the revive when reviveDuration
 * runs out, and the button either spends the diamonds and revives or opens the buy panel.
 */
using UnityEngine;

public class ReviveCtrl : MonoBehaviour {
	public float reviveDuration;
	public exUIProgressBar timerBar;
	public exSpriteFont price;

	private float reviveTimer;
	private bool isCounting;
	private int reviveCount;
	private int revivePrice = 4;

	private void Awake() {
		// Moving the panel to x 2000 is how it is put away; ShowRevive returns it to the origin.
		transform.position = new Vector3(2000, 0f, 0f);
	}

	public void Reset() {
		transform.position = new Vector3(2000, 0f, 0f);
		isCounting = false;
		reviveTimer = 0;
	}

	public int GetRevivePrice() {
		return revivePrice;
	}

	private void LateUpdate() {
		if (isCounting) {
			reviveTimer += Time.deltaTime;
			// The bar shows the time left: with a 10 s duration, 2.5 s in gives 0.75.
			float remainingRatio = 1f - reviveTimer / reviveDuration;
			timerBar.progress = remainingRatio;
			if (reviveTimer >= reviveDuration) {
				Reset();
				GameStage.inst.ReviveCancel();
			}
		}
	}

	public void ShowRevive() {
		enabled = true;
		transform.position = Vector3.zero;
		// The price grows by the number of earlier offers, so successive offers cost 4, 5, 7, then
		// 10.
		revivePrice += reviveCount;
		price.text = revivePrice.ToString();
		isCounting = true;
		reviveTimer = 0;
		++reviveCount;
	}

	// UI callback
	private void OnButtonPressed(exUIEvent _event) {
		if (Game.SpendDiamond(revivePrice)) {
			GameStage.inst.ReviveSuccess();
			Reset();
		} else {
			isCounting = false;
			GameStage.inst.ui.GoTo(GameStageUI.PanelType.Buy); // go to buy page
			Reset();
		}
	}
}
