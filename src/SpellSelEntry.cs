/*
 * Represents one spell slot on the start-game panel. A tap buys more uses through the panel, and
 * holding for longer than pressDuration opens the spell detail until release. Update measures the
 * hold only between OnPressedDown and OnPressedUp, and it opens the detail once per press.
 */
using UnityEngine;

public class SpellSelEntry : MonoBehaviour {
	public exSpriteFont spellName;
	public exSprite spellIcon;
	public exSprite plusIcon;
	public exSpriteFont price;
	public exSpriteFont spellUsage;

	[System.NonSerialized] public SpellInfo spellInfo;
	
	private exUIButton btn;
	private StartGamePanelCtrl panelCtrl;
	
	private bool isPressed;
	private bool isShowingDetail;
	private float pressTimer;
	private int spellID = -1;

	/// <summary>
	/// Hold time in seconds before the detail appears.
	/// </summary>
	private float pressDuration = 0.4f;
	
	
	public void Init(StartGamePanelCtrl _panelCtrl, int _spellID) {
		isPressed = false;
		isShowingDetail = false;
		spellID = _spellID;
		
		// An empty slot is hidden and returns early, leaving panelCtrl, btn and spellInfo as they
		// were.
		if(_spellID == (int)SpellType.empty) {
			gameObject.SetActive(false);
			return;
		}
		
		gameObject.SetActive(true);
		
		panelCtrl = _panelCtrl;
		btn = GetComponent<exUIButton>();
		
		int spellLevel = Game.GetSpellLevel(_spellID);
		int usageLeft = Game.GetSpellUsage(_spellID);

		spellInfo = Game.GetSpellInfo(_spellID, spellLevel);
		
		spellName.text = spellInfo.spellName;
		spellIcon.textureInfo = spellInfo.spellIcon;
		price.text = spellInfo.price.ToString();

		// With no uses left, a plus icon replaces the usage count.
		if(usageLeft == 0) {
			plusIcon.enabled = true;
			spellUsage.gameObject.SetActive(false);
		} else {
			spellUsage.gameObject.SetActive(true);
			spellUsage.text = usageLeft.ToString();
			plusIcon.enabled = false;
		}
	}

	public void RefreshWarning() {
		bool usePlus = false;
		int spellUsageLeft = Game.GetSpellUsage((int)spellInfo.type);
		// A count of zero or below both show the plus icon.
		if(spellUsageLeft <= 0) {
			usePlus = true;
		} else {
			usePlus = false;
		}
		
		plusIcon.enabled = usePlus;
		spellUsage.gameObject.SetActive(!usePlus);
	}
	
	void OnButtonPressed(exUIEvent _event) {
		// Taps are ignored while the detail display is active, and that includes its fade-out.
		if(panelCtrl.isShowingSpellDisplay)
			return;
		
		int spellIndex = (int)spellInfo.type;
		// BuySpell spends the gold and shows the warning on failure. The count, icon and price are
		// refreshed here only after a purchase succeeds.
		bool success = panelCtrl.BuySpell(spellInfo);
		if(success) {
			RefreshWarning();
			spellUsage.text = Game.GetSpellUsage(spellIndex).ToString();
			price.text = Game.GetSpellPrice(spellIndex).ToString();
		}
	}
	
	void OnPressedDown(exUIEvent _event) {
		isPressed = true;
		isShowingDetail = false;
		pressTimer = 0f;	
	}
	
	void OnPressedUp(exUIEvent _event) {
		isPressed = false;
		pressTimer = 0f;
		if(isShowingDetail) {
			panelCtrl.ShowSpellDisplay(false, spellID);
			isShowingDetail = false;
		}
	}
	
	void Update() {
		if(!isPressed)
			return;

		if(isShowingDetail)
			return;

		pressTimer += Time.deltaTime;
		// The timer counts up only while the button is held. Once it passes 0.4 s the detail is
		// shown and isShowingDetail stops further counting.
		if(pressTimer > pressDuration) {
			panelCtrl.ShowSpellDisplay(true, spellID);
			isShowingDetail = true;
		}
	}
}
