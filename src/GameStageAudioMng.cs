/*
 * Plays the stage's audio through four AudioSources that Awake finds by scene path. The fx source
 * plays one-shot effects. The timer source plays the ready, time-up and time-stop cues and the
 * looping ticks. The danger source loops an alarm, and the music source plays music. Only the
 * first instance to wake becomes the static inst and wires itself up. Awake also packs the
 * exchange and combo clips into arrays and applies the mute flags from Game, so the clip fields
 * must be set in the inspector before Awake runs.
 */
using UnityEngine;

public class GameStageAudioMng : MonoBehaviour
{
	public static GameStageAudioMng inst = null;
	
	public AudioClip clipReady;

	public AudioClip clipExchange01;
	public AudioClip clipExchange02;
	public AudioClip clipExchange03;
	public AudioClip clipSuperExchange;

	public AudioClip clipEliminate;

	public AudioClip clipCombo01;
	public AudioClip clipCombo02;
	public AudioClip clipCombo03;
	public AudioClip clipCombo04;
	public AudioClip clipCombo05;
	public AudioClip clipCombo06;
	public AudioClip clipCombo07;
	public AudioClip clipComboBreak;

	public AudioClip clipUnlock;
	public AudioClip clipMultiUnlock;
	public AudioClip clipUnshield;
	public AudioClip clipMultiUnshield;
	public AudioClip clipExplosion;

	public AudioClip clipMoveUp;
	public AudioClip clipLevelUp;
	public AudioClip clipDangerVO;
	public AudioClip clipGameOver;
	public AudioClip clipGameWin;

	public AudioClip clipTimesUp;
	public AudioClip clipTimeStop;
	public AudioClip clipTimerTickLv1;
	public AudioClip clipTimerTickLv2;
	public AudioClip clipDanger;

	/// <summary>
	/// Built in Awake from the three exchange clips; PlayExchange picks one at random.
	/// </summary>
	AudioClip[] exchangeClips;
	AudioClip[] comboClips;

	AudioSource fxAudio;
	AudioSource timerAudio;
	AudioSource dangerAudio;
	AudioSource musicAudio;

	/// <summary>
	/// Track which tick loop timerAudio is running, so calling a tick method every frame does not
	/// restart the clip; StopTimerTick clears both.
	/// </summary>
	bool isPlayingTimer1 = false;
	bool isPlayingTimer2 = false;

	/// <summary>
	/// Frame of the last explosion sound; -1 means none yet, since Time.frameCount is never
	/// negative.
	/// </summary>
	int explosionFrame = -1;

	void Awake()
	{
		// A second instance returns here, so its sources and arrays stay null and only the first
		// one is usable through inst.
		if(inst != null)
			return;
		
		inst = this;

		fxAudio = exGameUtility.SafeFind<AudioSource>("audios/fx");
		timerAudio = exGameUtility.SafeFind<AudioSource>("audios/timer");
		dangerAudio = exGameUtility.SafeFind<AudioSource>("audios/danger");

		musicAudio = exGameUtility.SafeFind<AudioSource>("audios/music");

		exchangeClips = new AudioClip[]{clipExchange01, clipExchange02, clipExchange03};
		comboClips = new AudioClip[]{clipCombo01,
									clipCombo02,
									clipCombo03,
									clipCombo04,
									clipCombo05,
									clipCombo06,
									clipCombo07};

		UpdateSettings();
	}

	public void Reset()
	{
		StopTimerTick();
	}

	/// <summary>
	/// Reads the music and sound flags from Game; call it again after those flags change.
	/// </summary>
	public void UpdateSettings()
	{
		MuteMusic(!Game.isPlayMusic);
		MuteSound(!Game.isPlaySoundFX);
	}

	public void MuteMusic(bool _mute)
	{
		musicAudio.mute = _mute;
	}

	/// <summary>
	/// Covers the fx, timer and danger sources but leaves music to MuteMusic.
	/// </summary>
	public void MuteSound(bool _mute)
	{
		fxAudio.mute = _mute;
		timerAudio.mute = _mute;
		dangerAudio.mute = _mute;
	}

	public void PlayMusic()
	{
		musicAudio.Play();
	}

	public void StopMusic()
	{
		musicAudio.Stop();
	}

	public void PlayExchange()
	{
		// The int overload of Random.Range excludes its maximum, so the index is 0, 1 or 2.
		fxAudio.PlayOneShot(exchangeClips[Random.Range(0, exchangeClips.Length)]);
	}

	public void PlaySuperExchange()
	{
		fxAudio.PlayOneShot(clipSuperExchange);
	}

	public void PlayEliminate()
	{
		fxAudio.PlayOneShot(clipEliminate);
	}

	public void PlayUnlock()
	{
		fxAudio.PlayOneShot(clipUnlock);
	}

	public void PlayMultiUnlock()
	{
		fxAudio.PlayOneShot(clipMultiUnlock);
	}

	public void PlayUnshield()
	{
		fxAudio.PlayOneShot(clipUnshield);
	}

	public void PlayMultiUnshield()
	{
		fxAudio.PlayOneShot(clipMultiUnshield);
	}

	public void PlayExplosion()
	{
		// Several explosions in one frame produce one sound instead of stacking copies of it.
		if(explosionFrame == Time.frameCount)
			return;

		explosionFrame = Time.frameCount;

		fxAudio.PlayOneShot(clipExplosion);
	}

	public void PlayCombo(int _comboCount)
	{
		// Combo 1 plays clip index 0, and 7 or more all play index 6, e.g. combo 10 gives Min(9,
		// 6) = 6; a count below 1 gives a negative index and throws.
		fxAudio.PlayOneShot(comboClips[Mathf.Min(_comboCount - 1, 6)]);
	}

	public void PlayComboBreak()
	{
		fxAudio.PlayOneShot(clipComboBreak);
	}

	public void PlayMoveUp()
	{
		fxAudio.PlayOneShot(clipMoveUp);
	}

	public void PlayLevelUp()
	{
		fxAudio.PlayOneShot(clipLevelUp);
	}

	public void PlayDangerVO()
	{
		fxAudio.PlayOneShot(clipDangerVO);
	}

	public void PlayGameOver()
	{
		fxAudio.PlayOneShot(clipGameOver);
	}

	public void PlayGameWin()
	{
		fxAudio.PlayOneShot(clipGameWin);
	}

	public float PlayReadyToGo()
	{
		// Stopping first cuts off a running tick loop or an earlier cue, so the cue plays alone on
		// this source.
		timerAudio.Stop();
		timerAudio.PlayOneShot(clipReady);

		// Returns the cue's length in seconds so the caller can wait for it to finish.
		return clipReady.length;
	}

	public void PlayTimesUp()
	{
		timerAudio.Stop();
		timerAudio.PlayOneShot(clipTimesUp);
	}

	public void PlayTimeStop()
	{
		timerAudio.Stop();
		timerAudio.PlayOneShot(clipTimeStop);
	}

	public void PlayTimerTickLv1()
	{
		// Level 1 never replaces a running level 2 tick; only StopTimerTick or a level 2 call
		// changes that state.
		if(isPlayingTimer1)
			return;

		if(isPlayingTimer2)
			return;

		timerAudio.Stop();
		timerAudio.loop = true;
		timerAudio.clip = clipTimerTickLv1;
		timerAudio.Play();

		isPlayingTimer1 = true;
		isPlayingTimer2 = false;
	}

	public void PlayTimerTickLv2()
	{
		// Level 2 replaces a running level 1 loop but does not restart itself.
		if(isPlayingTimer2)
			return;

		timerAudio.Stop();
		timerAudio.loop = true;
		timerAudio.clip = clipTimerTickLv2;
		timerAudio.Play();

		isPlayingTimer2 = true;
		isPlayingTimer1 = false;
	}

	public void StopTimerTick()
	{
		timerAudio.Stop();
		isPlayingTimer1 = false;
		isPlayingTimer2 = false;
	}

	public void PlayDanger()
	{
		// Each call restarts the alarm loop from its beginning.
		dangerAudio.Stop();
		dangerAudio.loop = true;
		dangerAudio.clip = clipDanger;
		dangerAudio.Play();
	}

	public void StopDanger()
	{
		dangerAudio.Stop();
	}
}
