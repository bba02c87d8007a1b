/*
 * Shows a quest slot's lock state by comparing the player's star total with the star requirement
 * at _index in the unlock list, and returns true while it is locked.
 */
using UnityEngine;

public class QuestBlocker : MonoBehaviour {
	public exSpriteFont star;
	public exSpriteFont desc;
	public exSprite locked;
	
	public string lockedStr;
	public string unlockedStr;
	
	public bool Init(int _index){
		bool isLocked = true;
		UnlockProgress.UnlockPair pair = Game.unlockProgress.unlockList[_index];
		
		int star = Game.playerProfile.star;
		if(star>=pair.star){
			isLocked = false;
			desc.text = unlockedStr;
			locked.enabled = false;
		}else{
			isLocked = true;
			desc.text = lockedStr;
			locked.enabled = true;
		}
		
		// Text reads earned over required, e.g. 12/30.
		this.star.text = star+"/"+pair.star;
		
		return isLocked;
	}
}
