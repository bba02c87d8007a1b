/*
 * Shows one quest's details: the title, goal and limit icons and texts, and a star rating for
 * levels with an id below 1000. Init registers child colors and places the panel at the origin on
 * fade-in and off screen after fade-out, logging page metrics. InitQuest must run before
 * OnContinue, which stores the level and the quest list's scroll offset and then tries to spend
 * one energy. If the energy is spent, the game starts; otherwise the buy-confirm panel opens.
 */
using UnityEngine;

public class QuestInfoPanelCtrl : MonoBehaviour
{
	
	public exSprite goalIcon;
	public exSprite limitIcon;
	public exSpriteFont title;
	public exSpriteFont goalDesc;
	public exSpriteFont limitDesc;
	public exSprite[] stars;
	public exTextureInfo starOnTI;
	public exTextureInfo starOffTI;
	
	public string titleStr;
	
	[System.NonSerialized]
	public MainMenuStageUI.PanelType backToPanel = MainMenuStageUI.PanelType.QuestSel;
	
	public Transform heartDest;
	
	LevelInfo levelInfo;
	
	bool clicked;

	
	public void Init()
	{
		exSpriteColorController colorController = GetComponent<exSpriteColorController>();
		if(colorController)
		{
			colorController.RegisterAllChildren();
		}
		
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel)
		{
			panel.AddEventListener("onStartFadeIn", (_event) => {
				transform.position = Vector3.zero;
				Metrics.PageBegin("QuestInfoPanel");
			});
			
			panel.AddEventListener("onFinishFadeOut", (_event) => {
				transform.position = new Vector3(2000, 0, 0);
				Metrics.PageEnd("QuestInfoPanel");
			});
		}
	}
	
	/// <summary>
	/// With no level name, the title is titleStr plus a two-digit number, so levelID 4 gives
	/// titleStr + "05". Levels with an id of 1000 or more keep the star textures they already had.
	/// </summary>
	public void InitQuest(LevelInfo _info)
	{ 
		levelInfo = _info;
		
		QuestMenuInfo questMenuInfo = Game.questMenuInfo;
		
		string titleText = string.Empty;
		
		if(string.IsNullOrEmpty(levelInfo.levelName))
		{
			titleText = titleStr + (levelInfo.levelID+1).ToString("00");
		}
		else
		{
			titleText = levelInfo.levelName;
		}
		
		title.text = titleText;
		
		
		int goalAmount = levelInfo.goalAmount;
		int limitAmount = levelInfo.limitAmount;

		goalIcon.textureInfo = levelInfo.goalIcon;
		// The limit icon is picked by the tickType enum's integer value.
		limitIcon.textureInfo = questMenuInfo.tickTypeIcon[(int)levelInfo.tickType];
		
		if(levelInfo.goalType == GoalType.ClearSpecificCoin || levelInfo.goalType == GoalType.SpawnSpecificCoin)
		{
			goalDesc.text = questMenuInfo.MakeGoalDesc(levelInfo.goalType, goalAmount, levelInfo.specificCoinLv);
		}
		else
		{
			goalDesc.text = questMenuInfo.MakeGoalDesc(levelInfo.goalType, goalAmount);
		}
		limitDesc.text = questMenuInfo.MakeLimitDesc(levelInfo.tickType, limitAmount);
		
		if(levelInfo.levelID < 1000)
		{
			for(int i=0; i<stars.Length; i++)
			{
				// Star i uses the on texture when the rating is at least i.
				int questRating = Game.GetQuestRating(levelInfo.levelID);
				
				if(questRating >= i)
				{
					stars[i].textureInfo = starOnTI;
				}
				else
				{
					stars[i].textureInfo = starOffTI;
				}
			}
		}
	}
	
	void OnBack(exUIEvent _event)
	{
		MainMenuStage.inst.ui.GoTo(backToPanel);
	}
	
	/// <summary>
	/// clicked blocks repeat presses and stays true once energy is spent. It is reset only on
	/// failure, so the player can retry after buying. The entry coroutine runs on MainMenuStage
	/// rather than on this panel.
	/// </summary>
	void OnContinue(exUIEvent _event)
	{
		if(!clicked)
		{
			clicked = true;
			MainMenuStageAudioMng.inst.PlayConfirm();
		
			
			Game.currentLevel = levelInfo;
		
			Game.questScrollOffset = MainMenuStage.inst.ui.questSelCtrl.GetScrollOffset();
		
			if(Game.SpendEnergy(1))
			{
				MainMenuStageAudioMng.inst.PlayConfirm();
			
				MainMenuStage.inst.StartCoroutine(MainMenuStage.inst.EnterGameWithEnergyLose(heartDest));
			}
			else
			{
				clicked = false;
				MainMenuStage.inst.ui.buyConfirmCtrl.backToPanel = MainMenuStageUI.PanelType.QuestInfo;
				MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.BuyConfirm);
			}
		}
	}
}
