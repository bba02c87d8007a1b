/*
 * A coin item whose level picks its background texture and exchange animation, and which merges
 * with other coins through states timed by the base item's timer. Match records the main coin of a
 * merge and sends this coin to Exchange, or to an armor break if it has armor. In Exchange, the
 * other coins snap onto the main coin and are counted as cleared. The main coin disappears and
 * spawns a coin one level higher in its grid. Upgrade and Eliminate follow the same timer pattern,
 * and each state's Enter and Exit handlers switch the flip animation, highlight and depth.
 */
using UnityEngine;

public class Coin : Item
{
	public exSprite spCoin;
	public exSpriteAnimation spAnim;
	public exSpriteAnimation highlight;
	/// <summary>
	/// Set through SetLevel, which also picks the matching texture and animation. A merge spawns
	/// level + 1 only while level is below Game.coinMaxLevel - 1.
	/// </summary>
	[System.NonSerialized] public int level = 0;

	exTextureInfo bgTexture;
	/// <summary>
	/// The coin this one merges into. Match sets it, and it is cleared when the exchange ends or
	/// the coin is disabled. A coin pointing to itself is the main coin.
	/// </summary>
	Coin mainExchangeCoin;
	exSprite spHighlight;

    public bool isMainExchange
    {
        get { return this == mainExchangeCoin; }
    }

	protected void Awake()
	{
		base.Awake();
		spHighlight = highlight.GetComponent<exSprite>();
	}
	
	protected void OnEnable()
	{
		base.OnEnable();
		spCoin.enabled = true;
		spAnim.enabled = true;
		ice.enabled = false;
	}
	
	protected void OnDisable()
	{
		base.OnDisable();
		draggable = true;
		spCoin.enabled = false;
		spAnim.enabled = false;
		highlight.Stop();
		highlight.gameObject.SetActive(false);
		ice.enabled = false;
		// Cleared so a re-enabled coin starts with no merge target.
		mainExchangeCoin = null;
	}
	
	public void Init(exLayer _layer)
	{
		_layer.Add(gameObject);
	}
	
	public void SetLevel(int _level)
	{
		level = _level;
		GameStageAssetMng assetMng = GameStage.inst.assetMng;
		bgTexture = assetMng.GetCoinBGTexture(_level);
		spCoin.textureInfo = bgTexture;
		spAnim.AddAnimation(assetMng.GetCoinExchangeAnim(_level));
		// Stop keeps the newly added animation from running until a state handler plays it.
		spAnim.Stop();
	}
	
	public override void SetAlpha(float _alpha)
	{
		base.SetAlpha(_alpha);
		Color color = spCoin.color;
		color.a = _alpha;
		spCoin.color = color;
	}
	
	public override void SetDepth(float _depth)
	{
		base.SetDepth(_depth);
		spCoin.depth = _depth;
		// Keeps the highlight 0.1 apart from the coin's depth so the two sprites never share a
		// depth.
		spHighlight.depth = _depth + 0.1f;
	}
	
	public void Exchange()
	{
		nextState = State.Exchange;
	}

	public void Upgrade()
	{
		nextState = State.Upgrade;
	}
	
	public bool Match(Coin _main)
	{
		mainExchangeCoin = _main;
		bool match = false;
		// Only an unarmored coin enters Exchange and can count toward the stage goal. An armored
		// coin breaks armor instead, and Match returns false.
		if(armorType == ArmorType.None )
		{
			Exchange();
			if(GameStage.inst.CheckIfItemIsGoal(this) == true)
			{
				match = true;

			}
		}
		else
		{
			Armorbreak();

		}

		return match;
	}
	
	private void SpawnNextLevel()
	{
		Board board = GameStage.inst.board;
		// Example with coinMaxLevel 5: levels 0 to 3 spawn level + 1 with this coin's armor type
		// and level. Level 4 only logs.
		if (level >= Game.coinMaxLevel - 1)
		{
			Debug.Log("coin exceed max level.");
		}
		else 
		{
			board.OnSpawnCoin(level + 1);
			board.Spawn(grid, ItemType.Coin, level + 1, armorType, armorLevel);
		}

		if (GameStage.inst.CheckIfSpawnedCoinIsGoal(level + 1))
		{
			(GameStage.inst as CasualStage).onQuestClearCoin(trans.position, 1);
		}
	}
	
	protected override void Update_Exchange()
	{
		Board board = GameStage.inst.board;
		// Below the top level, the main coin waits the full exchange duration. The other coins
		// snap at (1 - snapDurationRatio) of it; a duration of 0.5 with ratio 0.2 gives 0.4. At
		// the top level every coin just disappears and nothing is spawned.
		if (level < Game.coinMaxLevel - 1)
		{
			if (mainExchangeCoin == this)
			{
				if (timer >= board.exchangeDuration)
				{
					Disappear();
					
					SpawnNextLevel();
					mainExchangeCoin = null;
				}
			}
			else 
			{
				if (timer >= board.exchangeDuration * (1.0f - board.snapDurationRatio))
				{
					Snapto(mainExchangeCoin.trans.position);
					
						board.OnClearCoin(this);
						mainExchangeCoin = null;
				}
			}
		}
		else 
		{
			if (timer >= board.exchangeDuration)
			{
				Disappear();
				mainExchangeCoin = null;
			}
		}
	}
	
	protected override void Update_Upgrade()
	{
		Board board = GameStage.inst.board;
		// Upgrade removes this coin and spawns the next level only below the top level.
		if (timer >= board.upgradeDuration)
		{
			Disappear();
			
			if (level < Game.coinMaxLevel - 1)
			{
				SpawnNextLevel();
			}
		}
	}

	protected override void Update_Eliminate()
	{
		Board board = GameStage.inst.board;
		if (timer >= board.eliminateDuration)
		{
            // Ice breaks before armor is checked, whatever the armor state.
            if (iceLevel > 0)
            {
                SetIceBroke();
            }
            if (armorType == ArmorType.None)
            {
                Disappear();
            }
            else
            {
                // Armor at or above the hit's level absorbs it and the coin stays. For example,
                // armorLevel 1 against eliminateLevel 1 breaks armor, while eliminateLevel 2
                // removes the coin and may count toward an armor-break goal.
                if (armorLevel >= eliminateLevel)
                {
                    Armorbreak();
                }
                else
                {
                    if (GameStage.inst.CheckIfArmorBreakIsGoal(armorType))
                    {
                        (GameStage.inst as CasualStage).onQuestClearCoin(trans.position, 1);
                    }

                    Disappear();
                }
            }
		}
	}

    protected override void Update_ArmorbreakAndExchange()
    {
        Board board = GameStage.inst.board;
        // Both the armor-break animation and the exchange duration must finish, so the longer of
        // the two sets the timing.
        if (!spArmorAnim.IsPlaying() && timer >= board.exchangeDuration)
        {
            Disappear(); 

            if(mainExchangeCoin == this)
            {
                mainExchangeCoin = null; 

                if (level < Game.coinMaxLevel - 1)
                {
                    SpawnNextLevel();
                }
            }
        }
    }

	protected override void EnterSpawnState (fsm.State _from, fsm.State _to)
	{
		// Spawn starts from scale zero at a raised depth. ExitSpawnState then restores initScale
		// and depth 0, whatever t the last update reached.
		trans.localScale = Vector3.zero;
		SetDepth(1.0f);
	}
	
	protected override void ExitSpawnState (fsm.State _from, fsm.State _to)
	{
		trans.localScale = initScale;
		SetDepth(0.0f);
	}
	
	protected override void UpdateSpawnState(fsm.State _state)
	{
		Board board = GameStage.inst.board;
		float t = timer / board.spawnDuration;
		// BackOut with 2.7 overshoots past 1 before settling, so the coin briefly grows beyond
		// initScale.
		t = exEase.BackOut(t, 2.7f);
		trans.localScale = new Vector3(initScale.x * t, initScale.y * t, 1.0f);
	}
	
	protected override void EnterExchangeState(fsm.State _from, fsm.State _to)
	{
		spAnim.Play("flip");
		if (mainExchangeCoin == this)
		{
			highlight.gameObject.SetActive(true);
			highlight.Play("converting");
			SetDepth(1.0f);
		}
		
		UnMarkClickable();
	}
	
	protected override void ExitExchangeState(fsm.State _from, fsm.State _to)
	{
		spAnim.Stop();
		// Resets spCoin to the level's background texture once the flip stops.
		spCoin.textureInfo = bgTexture;
		highlight.Stop();
		highlight.gameObject.SetActive(false);
		if (mainExchangeCoin == this)
		{
			SetDepth(0.0f);
		}
	}
	
	protected override void ExitArmorbreakState(fsm.State _from, fsm.State _to)
	{
        base.ExitArmorbreakState(_from, _to);
	}

    protected override void EnterArmorbreakAndExchangeState(fsm.State _from, fsm.State _to)
    {
        spAnim.Play("flip");
		spArmorAnim.Play("armorbreak");

        if (mainExchangeCoin == this)
        {
            highlight.gameObject.SetActive(true);
            highlight.Play("converting");
            SetDepth(1.0f);
        }

        UnMarkClickable();
    }

    protected override void ExitArmorbreakAndExchangeState(fsm.State _from, fsm.State _to)
    {
        spAnim.Stop();
        spCoin.textureInfo = bgTexture;
        highlight.Stop();
        highlight.gameObject.SetActive(false);
        // Reapplies the armor with its current type and level after the break state ends.
        SetArmor(armorType, armorLevel);

        if (mainExchangeCoin == this)
        {
            SetDepth(0.0f);
        }
    }
	
	protected override void EnterUpgradeState(fsm.State _from, fsm.State _to)
	{
		highlight.gameObject.SetActive(true);
		highlight.Play("converting");
		spAnim.Play("flip");
	}
	
	protected override void ExitUpgradeState(fsm.State _from, fsm.State _to)
	{
		spAnim.Stop();
		spCoin.textureInfo = bgTexture;
		highlight.Stop();
		highlight.gameObject.SetActive(false);
	}
	
	protected override void EnterEliminateState(fsm.State _from, fsm.State _to)
	{
		exSimpleFX fx = GameStagePoolMng.inst.SpawnSimpleFX(transform.position);
		fx.SetAnchor(Anchor.MidCenter);
		fx.SetDepth(5.0f);
			if (eliminateLevel > 0)
			{
				fx.Play("crystalTriggerStrong");
			}
			else
			{
				fx.Play("crystalTrigger");
			}
	}
	
	protected override void ExitEliminateState(fsm.State _from, fsm.State _to)
	{
		spCoin.textureInfo = bgTexture;
	}
	
	protected override void EnterDisappearState(fsm.State _from, fsm.State _to)
	{
		// Only items of ItemType.Coin report themselves to the board as cleared.
		if (type == ItemType.Coin)
		{
			GameStage.inst.board.OnClearCoin(this);
		}
	}
	
	protected override void ExitDisappearState(fsm.State _from, fsm.State _to)
	{
	}
	
	protected override void UpdateDisappearState(fsm.State _state)
	{
		Board board = GameStage.inst.board;
		float t = timer / board.disappearDuration;
		t = exEase.ExpoOut(t);
		t = 1.0f - t;
		trans.localScale = new Vector3(initScale.x * t, initScale.y * t, 1.0f);
	}
}
