/*
 * Sets up and shows the banner that announces the level goal. Init fills the icon and text for the
 * current game mode and parks the banner off-screen. PlayGoalAnnounce moves it to the origin and
 * animates it, and Hide parks it again.
 */
using UnityEngine;

public class GoalAnnounce : MonoBehaviour
{
	public exSprite goalIcon;
	public exSpriteFont goalDesc;

	public void Init() {
		if(Game.gameMode == GameMode.Quest) {
			CasualStage stage = GameStage.inst as CasualStage;
			goalIcon.textureInfo = stage.levelInfo.goalIcon;
			goalDesc.text = stage.levelInfo.GetGoalDesc();
		} else {
			goalIcon.enabled = false;
			
			int currentArcadeLevel = 0;
			if(Game.playerProfile.continueInfo != null) {
				currentArcadeLevel = Game.playerProfile.continueInfo.curLevel;
			} else {
				currentArcadeLevel = Game.arcadeStartLevel;
			}
			// The shown level is one-based, so a stored level of 2 displays as 3.
			goalDesc.text = goalDesc.text.Replace("[n]", (currentArcadeLevel + 1).ToString());
		}
		transform.position = GameStagePoolMng.outOfWorld;
	}
	
	public void PlayGoalAnnounce() {
		transform.position = Vector3.zero;
		animation.Play("goalAnnounce");
	}
	
	public void Hide() {
		transform.position = GameStagePoolMng.outOfWorld;
	}
}
