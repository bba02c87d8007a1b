/*
 * Shows one upgrade row and buys the next level of a hero or spell. Init stores the info and
 * paints the row; Refresh derives level text, price and currency icon from the current level, so
 * it runs again after each purchase. OnUpgrade charges in the currency GetCurrencyType picks,
 * raises the level, then refreshes; if payment fails, it opens the warning panel instead.
 */
using UnityEngine;

/// <summary>
/// One row of the upgrade panel: buys the next level of a hero or a spell.
/// </summary>
public class UpgradeEntry : MonoBehaviour {
	public exSpriteFont itemName;
	public exSpriteFont desc;
	public exSpriteFont level;
	public exSpriteFont price;
	public exSprite icon;
	public exSprite currencyIcon;

	public exTextureInfo goldTI;
	public exTextureInfo diamondTI;

	UpgradeInfo info;

	public void Init(UpgradeInfo _info) {
		info = _info;
		itemName.text = info.itemName;
		desc.text = info.desc;
		icon.textureInfo = info.icon;
		Refresh();
	}

	void Refresh() {
		int lv = GetLevel();
		// Levels count upgrades already bought, so the label shows the next level, lv + 1.
		bool isMax = lv >= GetMaxLevel();
		level.text = isMax ? "MAX" : "Lv" + (lv + 1).ToString();
		price.text = isMax ? "" : GetPrice().ToString();
		currencyIcon.enabled = !isMax;
		currencyIcon.textureInfo = GetCurrencyType() == CurrencyType.Gold ? goldTI : diamondTI;
	}

	int GetLevel() {
		if (info.type == UpgradeType.HeroUpgrade)
			return Game.GetHeroLevel(info.id);
		return Game.GetSpellLevel(info.id);
	}

	int GetMaxLevel() {
		if (info.type == UpgradeType.HeroUpgrade)
			return Game.GetHeroEntry(info.id).maxLevel;
		// Spell upgrades are capped at level 2 here.
		return 2;
	}

	// The last level costs the final price in its own currency; the others cost gold that grows
	// with the level.
	int GetPrice() {
		int lv = GetLevel();
		if (lv + 1 >= GetMaxLevel())
			return info.finalPrice;
		// With basePrice 100, priceMultiplier 1.5 and lv 2, the price is floor(100 * 2.25) = 225.
		return Mathf.FloorToInt(info.basePrice * Mathf.Pow(info.priceMultiplier, lv));
	}

	CurrencyType GetCurrencyType() {
		// This uses the same last-step test as GetPrice, so the price and its currency always
		// agree.
		if (GetLevel() + 1 >= GetMaxLevel())
			return info.finalPriceCurrencyType;
		return CurrencyType.Gold;
	}

	public bool CanAffordUpgrade() {
		return GetLevel() < GetMaxLevel() && Game.CanAfford(GetCurrencyType(), GetPrice());
	}

	void OnUpgrade(exUIEvent _event) {
		if (GetLevel() >= GetMaxLevel())
			return;

		CurrencyType type = GetCurrencyType();
		bool paid = type == CurrencyType.Gold ? Game.SpendGold(GetPrice()) : Game.SpendDiamond(GetPrice());
		if (paid) {
			MainMenuStageAudioMng.inst.PlayPay();
			if (info.type == UpgradeType.HeroUpgrade)
				Game.AddHeroLevel(info.id);
			else
				Game.AddSpellLevel(info.id);
			MainMenuStage.inst.GetComponent<MainMenuStagePoolMng>().SpawnUpgradeFX(transform.position);
			Refresh();
			MainMenuStage.inst.ui.prepareCtrl.OnUpdateNotificationCount();
		} else {
			// Closing the warning leads back to the Prepare panel.
			MainMenuStage.inst.ui.warningCtrl.backToPanel = MainMenuStageUI.PanelType.Prepare;
			MainMenuStage.inst.ui.warningCtrl.Refresh(WarningPanelCtrl.WarningType.NotEnoughGold, type);
			MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Warning);
		}
	}
}
