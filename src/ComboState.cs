/*
 * Tracks a combo counter with a draining cooldown and a Normal/Fever state. Gameplay code calls
 * Tick each frame to run the current state's logic delegate, and calls AddCombo and BreakCombo as
 * combos are gained or lost. Normal and Fever only request a state; LateUpdate commits it and
 * fires the exit and enter handlers that switch the hero animation. Init must run before Tick or
 * LateUpdate so both delegate tables are filled.
 */
using UnityEngine;
using System;
public class ComboState : MonoBehaviour
{
	public event Action onComboBreak;
	public ComboDisplay comboDisplay;
	public float comboCooldown = 1.2f;
	public float feverDuration = 10f;

	public float feverStep = 10f;

	private int comboCount;
	private float cooldownTimer;

	[System.NonSerialized]
	public float comboIncrement = 0.03f;
	[System.NonSerialized]
	public float comboDecrement = 0.02f;
	
	private bool cooldownPaused;

	public enum State
	{
		Unknown,
		Normal,
		Fever,
		MAX_COUNT
	}
	private State state;
	private State nextState;

	private float timer;

	/// <summary>
	/// Both tables are indexed by State, and Unknown holds null entries, so nothing runs until a
	/// real state is committed.
	/// </summary>
	private Action[] logicStateList = new Action[(int)State.MAX_COUNT];
	private fsm.State[] visualStateList = new fsm.State[(int)State.MAX_COUNT];

	public void Init()
	{
		comboDisplay.Sleep();
		logicStateList[(int)State.Normal] = Update_Normal;
		logicStateList[(int)State.Fever] = Update_Fever;
		fsm.State stNormal = new fsm.State("normal");
		stNormal.onEnter += EnterNormalState;
		stNormal.onExit += ExitNormalState;
		stNormal.onAction += UpdateNormalState;
		fsm.State stFever = new fsm.State("fever");
		stFever.onEnter += EnterFeverState;
		stFever.onExit += ExitFeverState;
		stFever.onAction += UpdateFeverState;
		visualStateList[(int)State.Unknown] = null;
		visualStateList[(int)State.Normal] = stNormal;
		visualStateList[(int)State.Fever] = stFever;
	}

	public void Reset()
	{
		timer = 0f;
		// Back to Unknown, so no logic or visual update runs until a state is requested and
		// LateUpdate commits it.
		state = State.Unknown;
		nextState = State.Unknown;
		comboCount = 0;
		cooldownTimer = 0f;
		cooldownPaused = false;
		comboDisplay.Sleep();
	}

	public void Tick()
	{
		timer += Time.smoothDeltaTime;
		Action logicUpdate = logicStateList[(int)state];
		if (logicUpdate != null)
		{
			logicUpdate();
		}
	}

	void LateUpdate()
	{
		fsm.State current = visualStateList[(int)state];
		if (current != null && current.onAction != null)
			current.onAction(current);

		fsm.State next = visualStateList[(int)nextState];

		// A request made earlier in the frame takes effect here: the timer restarts, and the old
		// state's exit runs before the new state's enter.
		if (state != nextState)
		{
			timer = 0f;

			if (current != null && current.onExit != null) current.onExit(current, next);

			if (next != null && next.onEnter != null) next.onEnter(current, next);
		}

		state = nextState;
	}

	public void Normal()
	{
		nextState = State.Normal;
	}

	public void Fever()
	{
		nextState = State.Fever;
	}

	public void StartCooldown()
	{
		cooldownPaused = false;
	}

	public void PauseCooldown()
	{
		cooldownPaused = true;
	}

	public void ReCooldown()
	{
		cooldownTimer = comboCooldown;
		comboDisplay.UpdateComboBar(cooldownTimer / comboCooldown);
	}

	public void AddCombo()
	{
		++comboCount;

		// In Fever a new combo does not refill the cooldown, so it keeps draining toward a break.
		if(state == State.Normal)
			cooldownTimer = comboCooldown;

		if (comboCount > 1)
		{
			GameStageAudioMng.inst.PlayCombo(comboCount);

			// A count of 8 is the first to request Fever. The combo sound starts at a count of 2.
			if (comboCount > 7)
			{
				Fever();
			}
		}
	}

	public void BreakCombo()
	{
		// The event and break sound fire only for a combo of two or more. A single hit resets
		// silently.
		if (comboCount > 1)
		{
			comboCount = 0;

			GameStageAudioMng.inst.PlayComboBreak();

			if (onComboBreak != null)
				onComboBreak();
		}

		comboCount = 0;

		cooldownTimer = 0f;

		comboDisplay.Sleep();

		Normal();
	}

	public void AddStep()
	{
	}

	public int GetComboCount()
	{
		return comboCount;
	}

	public void ShowCombo()
	{
		if (comboCount >= 2)
		{
			comboDisplay.ShowCombo(comboCount);
			comboDisplay.UpdateComboBar(1f);
		}
	}

	public void HideCombo()
	{
		comboDisplay.Sleep();
	}


	#region - Logic -

	void Update_Normal()
	{
		if(cooldownPaused)
			return;

		Board board = GameStage.inst.board;

		if (board.IsStableForComboCooldown())
		{
			// The cooldown drains only while not paused and the board is stable. With
			// comboCooldown at 1.2 and 0.6 left, the bar shows 0.5.
			cooldownTimer -= Time.smoothDeltaTime;
			comboDisplay.UpdateComboBar(cooldownTimer / comboCooldown);
			if (cooldownTimer <= 0f)
			{
				BreakCombo();
			}
		}
	}

	void Update_Fever()
	{
		if(cooldownPaused)
			return;

		Board board = GameStage.inst.board;

		if (board.IsStableForComboCooldown())
		{
			cooldownTimer -= Time.smoothDeltaTime;
			comboDisplay.UpdateComboBar(cooldownTimer / comboCooldown);
			if (cooldownTimer <= 0f)
			{
				BreakCombo();
			}
		}
	}
	#endregion

	#region - Visual -

	void EnterNormalState(fsm.State _from, fsm.State _to)
	{
		GameStage.inst.heroDisplay.PlayIdle();
	}

	void ExitNormalState(fsm.State _from, fsm.State _to)
	{
	}

	void UpdateNormalState(fsm.State _state)
	{
	}

	void EnterFeverState(fsm.State _from, fsm.State _to)
	{
		GameStage.inst.heroDisplay.PlayScore();
	}

	void ExitFeverState(fsm.State _from, fsm.State _to)
	{
	}

	void UpdateFeverState(fsm.State _state)
	{
	}

	#endregion
}
