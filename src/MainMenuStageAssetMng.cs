/*
 * Holds currency icons, looked up by casting a currency type to an array index.
 */
using UnityEngine;

public class MainMenuStageAssetMng : MonoBehaviour
{
	public exTextureInfo[] currencyIcon;
	public string currencyTxt;
	
	public void Init()
	{
	}
	
	public exTextureInfo GetCurrencyIcon(CurrencyType _type)
	{
		return currencyIcon[(int)_type];
	}
}
