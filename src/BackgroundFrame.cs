/*
 * Gives the board background a random tiled texture from the stage's asset manager when Init runs.
 */
using UnityEngine;

public class BackgroundFrame : MonoBehaviour
{
	public exSprite boardBG;

	public void Init()
	{
		boardBG.textureInfo = GameStage.inst.assetMng.GetRandomTiledBoardTexture();
	}
}
