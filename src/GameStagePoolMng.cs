/*
 * Pools the stage's objects, such as coins, drop items, blockers, special grids, arrows and
 * mark-target effects, along with auto pools of short effects. Idle objects are parked at
 * outOfWorld, far from the view. Init must run before any Spawn call: it finds the item and effect
 * layers, fills each pool and adds its objects to a layer. Spawn methods take an object from a
 * pool and either park it or place it at a given position; Despawn gives it back, and Reset
 * returns everything between rounds. When debugBlock is set, 100 sprites serve per-frame debug
 * drawing between BeginDebugFrame and EndDebugFrame.
 */
using UnityEngine;

public class GameStagePoolMng : MonoBehaviour
{
	public static GameStagePoolMng inst = null;
	/// <summary>
	/// Point far outside the view where idle pooled objects, and the win and lose panels in
	/// GameStageUI, are kept.
	/// </summary>
	public static Vector3 outOfWorld = new Vector3(2000f, 2000f, 0f);

	exLayer itemLayer;
	exLayer effectLayer;

	public exGameObjectPool coinPool = new exGameObjectPool();
	public exGameObjectPool dropItemPool = new exGameObjectPool();
	public exGameObjectPool blockerPool = new exGameObjectPool();
	public exGameObjectPool specialGridPool = new exGameObjectPool();

	public exGameObjectAutoPool simpleFXPool = new exGameObjectAutoPool();
	public exGameObjectAutoPool superCoinFXPool = new exGameObjectAutoPool();
	public exGameObjectAutoPool scoreFXPool = new exGameObjectAutoPool();
	public exGameObjectAutoPool questGoalPool = new exGameObjectAutoPool();
	public exGameObjectAutoPool lineClearFXPool = new exGameObjectAutoPool();
	public exGameObjectPool markTargetFXPool = new exGameObjectPool();

	public exGameObjectPool arrowPool = new exGameObjectPool();

	/// <summary>
	/// Optional prefab; when left unset, Init makes no debug blocks and the debug methods have no
	/// array to index.
	/// </summary>
	public GameObject debugBlock;
	exSprite[] debugBlocks;
	int debugIdx;

	public void Awake()
	{
		// Only the first instance becomes inst; a later copy keeps its pools but is never reached
		// through inst.
		if(inst != null)
			return;
		
		inst = this;
	}

	/// <summary>
	/// Each pool resets with the component type it was filled with, so the type arguments must
	/// match those used in Init and Spawn.
	/// </summary>
	public void Reset()
	{
		coinPool.Reset<Coin>();
		dropItemPool.Reset<DropItem>();
		blockerPool.Reset<Blocker>();
		specialGridPool.Reset<SpecialGrid>();

		simpleFXPool.Reset<exSimpleFX>();
		scoreFXPool.Reset<ScoreDisplay>();
		questGoalPool.Reset<QuestGoalDisplay>();
		superCoinFXPool.Reset<SuperCoinFX>();
		lineClearFXPool.Reset<LineClearFX>();

		markTargetFXPool.Reset<MarkTargetFX>();
		arrowPool.Reset<exSprite>();

		// Reads debugBlocks, so Reset must follow Init when a debug prefab is set.
		if(debugBlock)
		{
			debugIdx = 0;
			
			for(int i = 0; i < debugBlocks.Length; ++i)
			{
				exSprite block = debugBlocks[i];
				block.transform.position = outOfWorld;
				block.gameObject.SetActive(false);
			}
		}
	}

	public void Init()
	{
		// Items, arrows and simple effects draw on the item layer; mark-target, score, quest-goal,
		// super-coin and line-clear effects draw on the effect layer.
		itemLayer = exGameUtility.SafeFind<exLayer>("/item");
		effectLayer = exGameUtility.SafeFind<exLayer>("/effect");

		coinPool.Init();
		// initData holds the objects the pool made in Init; each one is bound to its layer and
		// parked before any use.
		for(int i = 0; i < coinPool.initData.Length; ++i)
		{
			GameObject go = coinPool.initData[i];
			Coin coin = go.GetComponent<Coin>();

			coin.Init(itemLayer);
			coin.transform.position = outOfWorld;
		}

		dropItemPool.Init();
		for(int i = 0; i < dropItemPool.initData.Length; ++i)
		{
			GameObject go = dropItemPool.initData[i];
			DropItem dropItem = go.GetComponent<DropItem>();
			
			dropItem.Init(itemLayer);
			dropItem.transform.position = outOfWorld;
		}

		arrowPool.Init();
		for(int i = 0; i < arrowPool.initData.Length; ++i)
		{
			GameObject go = arrowPool.initData[i];
			
			itemLayer.Add(go);
			go.transform.position = outOfWorld;
		}

		blockerPool.Init();
		for(int i = 0; i < blockerPool.initData.Length; ++i)
		{
			GameObject go = blockerPool.initData[i];
			Blocker blocker = go.GetComponent<Blocker>();
			
			blocker.Init(itemLayer);
			blocker.transform.position = outOfWorld;
		}

		specialGridPool.Init();
		for(int i = 0; i < specialGridPool.initData.Length; ++i)
		{
			GameObject go = specialGridPool.initData[i];
			SpecialGrid specialGrid = go.GetComponent<SpecialGrid>();
			
			specialGrid.Init(itemLayer);
			specialGrid.transform.position = outOfWorld;
		}

		markTargetFXPool.Init();
		for(int i = 0; i < markTargetFXPool.initData.Length; ++i)
		{
			GameObject go = markTargetFXPool.initData[i];
			MarkTargetFX fx = go.GetComponent<MarkTargetFX>();

			fx.Init(effectLayer);
			fx.transform.position = outOfWorld;
		}

		exGameUtility.InitFXPool<exSimpleFX>(simpleFXPool, itemLayer, outOfWorld);
		exGameUtility.InitFXPool<SuperCoinFX>(superCoinFXPool, effectLayer, outOfWorld);
		exGameUtility.InitFXPool<ScoreDisplay>(scoreFXPool, effectLayer, outOfWorld);
		exGameUtility.InitFXPool<QuestGoalDisplay>(questGoalPool, effectLayer, outOfWorld);
		exGameUtility.InitFXPool<LineClearFX>(lineClearFXPool, effectLayer, outOfWorld);

		if(debugBlock)
		{
			// Fixed at 100 blocks, which limits how many GetDebugBlock calls one debug frame can
			// make.
			debugBlocks = new exSprite[100];
			
			for(int i = 0; i < debugBlocks.Length; ++i)
			{
				GameObject go = GameObject.Instantiate(debugBlock, outOfWorld, Quaternion.identity) as GameObject;
				
				exSprite block = go.GetComponent<exSprite>();
				
				itemLayer.Add(block, true);
				block.depth = -0.1f;
				block.gameObject.SetActive(false);
				
				debugBlocks[i] = block;
			}
		}
	}

	public Coin SpawnCoin()
	{
		Coin newCoin = coinPool.Request<Coin>();
		// Spawned objects start parked, and the caller moves them into place.
		newCoin.trans.position = outOfWorld;
		
		return newCoin;
	}
	
	public void Despawn(Coin _coin)
	{
		coinPool.Return(_coin);
	}
	
	public DropItem SpawnDropItem()
	{
		DropItem newItem = dropItemPool.Request<DropItem>();
		newItem.trans.position = outOfWorld;
		
		return newItem;
	}
	
	public void Despawn(DropItem _dropItem)
	{
		dropItemPool.Return(_dropItem);
	}
	
	public Blocker SpawnBlocker()
	{
		Blocker newBlocker = blockerPool.Request<Blocker>();
		newBlocker.trans.position = outOfWorld;
		
		return newBlocker;
	}
	
	public void Despawn(Blocker _blocker)
	{
		blockerPool.Return(_blocker);
	}

	public SpecialGrid SpawnSpecialGrid()
	{
		SpecialGrid newSpecialGrid = specialGridPool.Request<SpecialGrid>();
		newSpecialGrid.transform.position = outOfWorld;
		
		return newSpecialGrid;
	}
	
	public void Despawn(SpecialGrid _specialGrid)
	{
		specialGridPool.Return(_specialGrid);
	}

	public exSprite SpawnArrow(Vector3 _position)
	{
		exSprite newArrow = arrowPool.Request<exSprite>();
		// Unlike the other Spawn methods, an arrow is placed straight away at the given position.
		newArrow.transform.position = _position;

		return newArrow;
	}

	public void DespawnArrow(exSprite _arrow)
	{
		arrowPool.Return(_arrow);
	}

	public exSimpleFX SpawnSimpleFX(Vector3 _position)
	{
		// The cast to Vector2 drops z, so only x and y of the position reach the pool.
		return simpleFXPool.Request<exSimpleFX>((Vector2)_position);
	}

	public ScoreDisplay SpawnScore(Vector3 _position)
	{
		return scoreFXPool.Request<ScoreDisplay>((Vector2)_position);
	}

	public QuestGoalDisplay SpawnQuestGoal(Vector3 _position)
	{
		return questGoalPool.Request<QuestGoalDisplay>((Vector2)_position);
	}

	public SuperCoinFX SpawnSuperCoinFX(Vector3 _position)
	{
		return superCoinFXPool.Request<SuperCoinFX>((Vector2)_position);
	}

	public LineClearFX SpawnLineClearFX(Vector3 _position)
	{
		return lineClearFXPool.Request<LineClearFX>((Vector2)_position);
	}

	public MarkTargetFX SpawnMarkTargetFX(Vector3 _position)
	{
		return markTargetFXPool.Request<MarkTargetFX>((Vector2)_position);
	}

	public void Despawn(MarkTargetFX _fx)
	{
		markTargetFXPool.Return(_fx);
	}

	/// <summary>
	/// Debug drawing per frame: BeginDebugFrame rewinds the index, each GetDebugBlock shows the
	/// next block, and EndDebugFrame hides the rest; for example, three calls show blocks 0 to 2
	/// and hide blocks 3 to 99.
	/// </summary>
	public void BeginDebugFrame()
	{
		debugIdx = 0;
	}

	public exSprite GetDebugBlock()
	{
		// There is no bounds check, so a 101st call between Begin and End throws
		// IndexOutOfRangeException.
		exSprite block = debugBlocks[debugIdx];
		block.gameObject.SetActive(true);

		debugIdx += 1;

		return block;
	}

	public void EndDebugFrame()
	{
		for(int i = debugIdx; i < debugBlocks.Length; ++i)
		{
			exSprite block = debugBlocks[i];
			block.transform.position = outOfWorld;
			block.gameObject.SetActive(false);
		}
	}
}
