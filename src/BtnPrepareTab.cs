/*
 * One tab of the prepare panel: Init takes the icon and title from the owning panel by tab id,
 * Refresh marks the current tab with its own background and turns its button off, and a badge
 * shows a count.
 */
using UnityEngine;

public class BtnPrepareTab : MonoBehaviour {
	
	public exSprite spBG;
	public exSprite spIcon;
	public exSpriteFont txtTile;
	public exSpriteFont txtNotice;
	
	private exUIButton btn;
	private PrepareBattlePanelCtrl panelCtrl;
	
	private void Awake() {
		btn = GetComponent<exUIButton>();
	}
	
	
	/// <summary>
	/// _tabid indexes both btnIcon and btnTitleStr, so it must be in range for each.
	/// </summary>
	public void Init(PrepareBattlePanelCtrl _panelCtrl, int _tabid) {
		panelCtrl = _panelCtrl;
		
		spIcon.textureInfo = panelCtrl.btnIcon[_tabid];
		txtTile.text = panelCtrl.btnTitleStr[_tabid];
	}
	
	public void Refresh(bool _isCurrent) {
		if (_isCurrent) {
			spBG.textureInfo = panelCtrl.btnBGCurrent;
			btn.activeSelf = false;
		} else {
			spBG.textureInfo = panelCtrl.btnBGNormal;
			btn.activeSelf = true;
		}
	}
	
	public void UpdateTxtNoticeNumber(int _num){
		// Zero hides the badge instead of showing "0".
		if(_num == 0) {
			txtNotice.gameObject.SetActive(false);
		}
		else {
			txtNotice.text = _num.ToString();	
			txtNotice.gameObject.SetActive(true);
		}
	}
}
