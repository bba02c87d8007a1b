/*
 * Sets up the menu's object pools. Init finds the UI layers and prepares the hero selection pool,
 * parking each prebuilt object at outOfWorld in the UI layer. It then prepares the upgrade effect
 * pool on the modal layer, and SpawnUpgradeFX hands out a pooled effect at a given position.
 */
using UnityEngine;

public class MainMenuStagePoolMng : MonoBehaviour
{
	public static MainMenuStagePoolMng inst = null;
	public static Vector3 outOfWorld = new Vector3(2000,2000,0);
	
	private exLayer uiLayer;
	private exLayer modalUILayer;
	
	public exGameObjectPool heroSelPool = new exGameObjectPool();
	public exGameObjectAutoPool upgradeFXPool = new exGameObjectAutoPool();
	
	public void Awake()
	{
		if (inst != null)
			return;
		
		inst = this;
	}
	
	public void Reset()
	{
		heroSelPool.Reset();
		upgradeFXPool.Reset<exSimpleFX>();
	}
	
	public void Init()
	{
		uiLayer = exGameUtility.SafeFind<exLayer>("/ui");
		modalUILayer = exGameUtility.SafeFind<exLayer>("/modalUI");
		
		heroSelPool.Init();
		for (int i=0; i<heroSelPool.initData.Length; i++)
		{
			GameObject obj = heroSelPool.initData[i];
			obj.transform.position = outOfWorld;
			uiLayer.Add(obj);
		}
		
		exGameUtility.InitFXPool<exSimpleFX>(upgradeFXPool, modalUILayer, outOfWorld);
	}
	
	public exSimpleFX SpawnUpgradeFX(Vector3 _position)
	{
		return upgradeFXPool.Request<exSimpleFX>(_position);
	}
}
