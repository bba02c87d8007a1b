/*
 * Slides the panel in from x -1000 to 0 and out from 0 to 1000 as the panel's fade ratio runs, and
 * parks it at x 2000 once hidden. A page metric opens when the fade-in starts and closes when the
 * fade-out finishes.
 */
using UnityEngine;

public class BattleResultPanelCtrl : MonoBehaviour {
		
	public void Init() {
		var spColorCtrl = GetComponent<exSpriteColorController>();
		if (spColorCtrl) {
			spColorCtrl.RegisterAllChildren();
		}//~if spColorCtrl
	
		var panel = GetComponent<exUIPanel>();
		if (panel) {
			panel.AddEventListener("onFadeIn",
				                       (evt) => {
					var ratioEvt = evt as exUIRatioEvent;
					// At ratio 0.5 the panel sits at x -500, halfway through the slide.
					transform.position = Vector3.Lerp(new Vector3(-1000,0,0), new Vector3(0,0,0), ratioEvt.ratio);
				}
				, false
			);

			panel.AddEventListener("onFadeOut",
				                       (evt) => {
					var ratioEvt = evt as exUIRatioEvent;
					transform.position = Vector3.Lerp(new Vector3(0,0,0), new Vector3(1000,0,0), ratioEvt.ratio);
				}
				, false
			);

			panel.AddEventListener("onStartFadeIn", 
				(evt) => { 
					transform.position = Vector3.zero; 
					Metrics.PageBegin("BattleResultPanel");
				}
				, false
			);

			panel.AddEventListener("onFinishFadeOut",
				(evt) => { 
					transform.position = new Vector3(2000,0,0); 
					Metrics.PageEnd("BattleResultPanel");
				}
				, false
			);
		}//~if panel
	}
	
	/// <summary>
	/// Empty handler, so taps routed here do nothing.
	/// </summary>
	private void OnButton(exUIEvent _event) {
	}
}
