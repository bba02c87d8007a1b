/*
 * Plays menu music and sound effects. Awake takes the music controller from the same object,
 * registers the first instance as the static one, finds the effects audio source and applies the
 * player's music and sound settings. Each Play method fires its clip as a one-shot on the effects
 * source.
 */
using UnityEngine;

public class MainMenuStageAudioMng : MonoBehaviour
{
	public static MainMenuStageAudioMng inst = null;
	
	public AudioClip clipPressBtn;
	public AudioClip clipPanelSwitch;
	public AudioClip clipTabSwitch;
	public AudioClip clipWarning;
	public AudioClip clipConfirm;
	public AudioClip clipPay;
	public AudioClip musicIntro;
	public AudioClip musicLoop;
	
	private AudioSource fxAudio;
	
	private MusicCtrl musicCtrl;
	
	void Awake()
	{
		musicCtrl = GetComponent<MusicCtrl>();
		
		// musicCtrl is set before this check, so every instance gets one, but only the first
		// continues.
		if (inst != null)
			return;
		
		inst = this;
		
		fxAudio = exGameUtility.SafeFind<AudioSource>("audios/fx");
		
		UpdateSettings();
	}
	
	public void Reset()
	{
	}
	
	public void UpdateSettings()
	{
		MuteMusic(!Game.isPlayMusic);
		MuteSound(!Game.isPlaySoundFX);
	}
	
	public void MuteMusic(bool _mute)
	{
		musicCtrl.Mute(_mute);
	}
	
	public void MuteSound(bool _mute)
	{
		fxAudio.mute = _mute;
	}
	
	public void PlayMusic()
	{
		musicCtrl.PlayQueued(musicIntro, 0.1f);
		musicCtrl.PlayQueued(musicLoop, 0.5f, true);
		musicCtrl.LerpVolume(0.5f,0.5f);
	}
	
	public void PlayBtnPressed()
	{
		fxAudio.PlayOneShot(clipPressBtn);
	}
	
	public void PlayConfirm()
	{
		fxAudio.PlayOneShot(clipConfirm);
	}
	
	public void PlayPanelSwitch()
	{
		fxAudio.PlayOneShot(clipPanelSwitch);
	}
	
	public void PlayTabSwitch()
	{
		fxAudio.PlayOneShot(clipTabSwitch);
	}
	
	public void PlayWarning()
	{
		fxAudio.PlayOneShot(clipWarning);
	}
	
	public void PlayPay()
	{
		fxAudio.PlayOneShot(clipPay);
	}
}
