/*
 * Wires the unlock notice panel's fade events. When fade-in starts it moves the panel to the
 * origin and begins page tracking. After fade-out it parks the panel off-screen at x 2000 and ends
 * tracking. Back returns to the home panel.
 */
using UnityEngine;

/// <summary>
/// Controller for the unlock notice panel.
/// </summary>
public class UnlockNoticePanelCtrl : MonoBehaviour {
	/// <summary>
	/// Init exUI back button delegates.
	/// </summary>
	public void Init() {
		// Child colours are registered only if the colour controller exists.
		exSpriteColorController colorCtrl = GetComponent<exSpriteColorController>();
		if (colorCtrl)
			colorCtrl.RegisterAllChildren();
		exUIPanel panel = GetComponent<exUIPanel>();
		if (panel) {
			panel.AddEventListener("onFadeIn", delegate(exUIEvent _event) {
			});
			panel.AddEventListener("onFadeOut", delegate(exUIEvent _event) {
			});
			panel.AddEventListener("onStartFadeIn", delegate(exUIEvent _event) {
				transform.position = Vector3.zero;
                Metrics.PageBegin("UnlockNoticePanel");
			});
			panel.AddEventListener("onFinishFadeOut", delegate(exUIEvent _event) {
				transform.position = new Vector3(2000, 0, 0);
                Metrics.PageEnd("UnlockNoticePanel");
			});
		}
	}

	void OnBack(exUIEvent _event) {
        MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Home);
	}
}
