/*
 * Shows a spell's name, icon, price and description at the player's current spell level, and fades
 * in and out through MainMenuStage's color fade coroutines.
 */
using UnityEngine;
using System.Collections;

public class SpellDisplay : MonoBehaviour {
	public exSpriteFont spellName;
	public exSpriteFont desc;
	public exSpriteFont price;
	public exSprite spellIcon;

	private exSpriteColorController colorCtrl;

	void Awake() {
		colorCtrl = GetComponent<exSpriteColorController>();
	}

	public void Init(int _spellID) {
		int spellLevel = Game.GetSpellLevel(_spellID);
		SpellInfo info = Game.GetSpellInfo(_spellID, spellLevel);

		spellName.text = info.spellName;

		// Fills the placeholders: "[n]" becomes the amount and "[r]" becomes the score multiplier.
		// For example, "Adds [n]" with an amount of 3 reads "Adds 3".
		string infoStr = info.desc.Replace("[n]", info.amount.ToString());
		infoStr = infoStr.Replace("[r]", info.scoreMultiplier.ToString());
		desc.text = infoStr;

		spellIcon.textureInfo = info.spellIcon;
		price.text = Game.GetSpellPrice(_spellID).ToString();
	}

	public void FadeIn() {
		gameObject.SetActive(true);
		MainMenuStage.inst.StartCoroutine(MainMenuStage.inst.FadeIn_CO(colorCtrl));
	}

	public IEnumerator FadeOut() {
		yield return MainMenuStage.inst.StartCoroutine(MainMenuStage.inst.FadeOut_CO(colorCtrl));
		// Deactivation waits for the fade to end, so the object stays active while it fades out.
		gameObject.SetActive(false);
	}
}
