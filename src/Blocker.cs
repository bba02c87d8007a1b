/*
 * A board blocker that draws one sprite, picks its texture by BlockerType from the stage asset
 * manager, and copies the base item's enable state, alpha and depth onto that sprite. Only Wood
 * blockers react to elimination: they play an effect and disappear after the board's eliminate
 * duration. On disappearing, the blocker plays a break effect, tells the board a wood was cleared
 * and shrinks to nothing.
 */
using UnityEngine;

public class Blocker : Item
{
	public exSprite sprite;
	public BlockerType blockerType;

	//////////////////////////////
	protected void Awake()
	{
		base.Awake();
	}
	
	protected void OnEnable()
	{
		base.OnEnable();
		// Sprite visibility follows the component, so a disabled blocker draws nothing.
		sprite.enabled = true;
	}
	
	protected void OnDisable()
	{
		base.OnDisable();
		sprite.enabled = false;
	}
	
	public void Init(exLayer _layer)
	{
		_layer.Add(gameObject);
	}
	
	public void SetBlockerType(BlockerType _type)
	{
		blockerType = _type;
		GameStageAssetMng assetMng = GameStage.inst.assetMng;
		sprite.textureInfo = assetMng.GetBlockerTexture(_type);
	}
	
	public override void SetAlpha(float _alpha)
	{
		base.SetAlpha(_alpha);
		Color color = sprite.color;
		color.a = _alpha;
		sprite.color = color;
	}
	
	public override void SetDepth(float _depth)
	{
		base.SetDepth(_depth);
		sprite.depth = _depth;
	}
	
	protected override void EnterDisappearState(fsm.State _from, fsm.State _to)
	{
		exSimpleFX fx = GameStagePoolMng.inst.SpawnSimpleFX(transform.position);
		fx.SetAnchor(Anchor.MidCenter);
		fx.SetDepth(5.0f);
		fx.Play("blockBreak");
		
		GameStage.inst.board.OnClearWood();
	}
	
	protected override void UpdateDisappearState(fsm.State _state)
	{
		Board board = GameStage.inst.board;
		// t runs from 0 to 1 over the board's disappear duration. ExpoOut followed by 1 - t
		// shrinks the scale quickly at first, from initScale at t = 0 to zero at t = 1.
		float t = timer / board.disappearDuration;
		t = exEase.ExpoOut(t);
		t = 1.0f - t;
		trans.localScale = new Vector3(initScale.x * t, initScale.y * t, 1.0f);
	}
	
	protected override void EnterEliminateState(fsm.State _from, fsm.State _to)
	{
		if (blockerType == BlockerType.Wood)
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
	}

    protected override void Update_Eliminate()
    {
        Board board = GameStage.inst.board;
        // Non-Wood blockers never call Disappear from this override.
        if (timer >= board.eliminateDuration && blockerType == BlockerType.Wood)
        {
                Disappear();
        }
    }
}
