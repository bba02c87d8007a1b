/*
 * Gives this object's sprite one of two textures by index parity, with odd indices getting
 * gridBG1; it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GridBG : MonoBehaviour
{
	public exTextureInfo gridBG1;
	public exTextureInfo gridBG2;

	private exSprite sprite_;

	public exSprite sprite {
		get { return sprite_; }
	}

	private void Awake()
	{
		sprite_ = GetComponent<exSprite>();
	}

	public void Init(int _index)
	{
		if(_index % 2 == 1) {
			sprite_.textureInfo = gridBG1;
		}
		else {
			sprite_.textureInfo = gridBG2;
		}
	}
}
