/*
 * Builds the board's checkered backdrop at Start. It creates one sprite per grid cell, centered in
 * that cell and alternating between two textures. Edge cells also get border sprites rotated to
 * face outward. Every piece is parented to this object, which is then added to the background
 * layer.
 */
using UnityEngine;

public class BackgroundLayout : MonoBehaviour
{
	public exTextureInfo gridBG1;
	public exTextureInfo gridBG2;
	public exSprite gridBorder;

	private void Start()
	{
		Board board = GameStage.inst.board;
		int maxRow = board.maxRow;
		int maxCol = board.maxCol;
		int gridSize = board.gridSize;
		Vector2 bottomLeft = board.bottomLeft;

		for (int i=0; i<maxRow; i++) {
			for (int j=0; j<maxCol; j++) { 
				// Cell centers sit half a cell in from the bottom-left corner; with gridSize 80,
				// row 0 column 1 lands at bottomLeft + (120, 40).
				Vector2 pos = bottomLeft + new Vector2((j+0.5f) * gridSize, (i+0.5f) * gridSize);

				GameObject go = new GameObject(string.Format("bg_grid_{0}{1}", i, j), new System.Type[]{typeof(exSprite)});
				go.transform.position = new Vector3(pos.x, pos.y, 0.0f);
				go.transform.rotation = Quaternion.identity;
				go.transform.parent = transform;

				exSprite sprite = go.GetComponent<exSprite>();

				// Cells where i+j is odd get gridBG1, so neighbors in a row or a column always
				// differ.
				if((i+j)%2 == 1) {
					sprite.textureInfo = gridBG1;
				}
				else {
					sprite.textureInfo = gridBG2;
				}

				sprite.width = gridSize;
				sprite.height = gridSize;

				// A corner cell passes both a row test and a column test, so it gets two border
				// pieces.
				if(i==0) {
					SpawnBorder(pos, 180.0f);
				}
				else if(i == maxRow-1) {
					SpawnBorder(pos, 0.0f);
				}

				if(j==0) {
					SpawnBorder(pos, 90.0f);
				}
				else if(j==maxCol-1) {
					SpawnBorder(pos, 270.0f);
				}
			}
		}

		GameStage.inst.backgroundLayer.Add(gameObject);
	}

	private void SpawnBorder(Vector2 _pos, float _zDegree)
	{
		exSprite border = Instantiate(gridBorder, _pos, Quaternion.identity) as exSprite;
		border.transform.localEulerAngles = new Vector3(0.0f, 0.0f, _zDegree);
		border.transform.parent = transform;
	}
}
