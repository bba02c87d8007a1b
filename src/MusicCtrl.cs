using UnityEngine;

/// <summary>
/// Plays a queue of clips back to back by alternating two AudioSources, and can also crossfade or
/// fade the volume of the current one.
/// </summary>
public class MusicCtrl : MonoBehaviour
{
	public AudioSource curMusicPlayer;		// 現在流している音楽を再生しているプレイヤー
	public AudioSource lastMusicPlayer;		// 前に流していた音楽を再生しているプレイヤー

	static int MAX_CLIPS = 5;	// 用意できるクリップの最大数

	// 再生予約しておく曲の情報を保存しておくクラス
	class ClipInfo
	{
		public AudioClip clip;	// 音楽ファイル
		public float volume;	// その曲を再生するときのボリューム
	};

	private bool						playing;				// 現在再生中か
	private ClipInfo[]					clipInfoList = new ClipInfo[MAX_CLIPS];	// 再生予約するクリップの情報
	private bool						isLerpingVolume;		// ボリュームをゆるやかに変化させているか
	private float						lerpDuration;			// ボリューム変更がかかる時間
	private float						lerpTimer;				// ボリューム変更の経過時間を計測するタイマー
	private float 						srcLerpVolume;			// ボリューム変更の前のボリューム
	private float 						destLerpVolume;			// ボリューム変更の後のボリューム
	private int 						curIdx;					// 再生予約管理をする配列において、今どの位置を触っているか
	private int 						endIdx;					// 再生予約管理をする配列において、最後の予約が格納されている位置
	/// <summary>
	/// Starts equal to curIdx, since curIdx == prevEndIdx means nothing is queued after the current
	/// clip.
	/// </summary>
	private int							prevEndIdx = 0;	// 再生予約管理をする配列において、最後から数えて2番目の予約が格納されている位置
	private bool						isLastClipLoop;			// 予約されている最後の曲がループが掛かった状態か
	private bool						checkForSwitch;			// 曲の終わりが近いか判定しているか
	private bool						doMusicTransition;		// プレイヤーの切り替えを行っているか
	private float						transTimer;				// 切り替えの経過時間を計測するタイマー
	private float						destTransVolume;		// 切り替え後のボリューム
	
	// 音楽用の再生機構が2つあるので、それを切り替えながら再生していくことで複数の曲をシームレスに流していく
	// 
	// 【使用例】
	// 例) 最初に「らら」で、始まり、次に「るる」へと曲をシームレスに流していくことを考える
	// 
	// 1. 最初は「らら」が curMusicPlayer に引き当てられている。lastMusicPlayer は流されていない。
	//   ([cur]らら(<-今流れているもの), [last])
	// 
	// 2. PlayQueued 関数で「るる」を再生予約しておく。
	//   ([cur]らら, [last], [予約]るる)
	// 
	// 3. 「らら」が流れ終わる前に切り替わりを判定し、引き当ての swap を発生させる。
	//   swap により「るる」と「らら」が curMusicPlayer/lastMusicPlayer のプレイヤに引き直される。
	//   「らら」を格納していた場所は空けておき、次の曲を予約する場所として使う。
	//   予約場所は循環式で、末尾+1 は先頭に戻るものとする。
	// 
	// 4. 使用例終わり
	// 
	// 以上のように、
	// 1）予約時に、次の曲の予約と配列の末尾指定を更新しておく
	// 2）切り替わった = 引き当て場所を入れ替わり、現在流れている曲がわかりづらい状態になっている -> 配列の位置で管理する
	// 　　・今流れている曲 = [cur] に引き当てられた曲
	// 　　・前に流れていた曲 = [last] に引き当てられた曲
	// 3) 予約管理のための配列は循環式に実現しており、位置を MAX_CLIPS - 1 -> 0 のように進めることで末尾/先頭の制御ができる
	// というルールになっている。

	// 設定項目
	float transDuration = 1.0f;			// 予約無しで切り替えるときにかかる切り替え時間


	public void Reset()
	{
		curIdx = 0;
		endIdx = 0;
		prevEndIdx = 0;
	}

	private void Awake()
	{
		// キューした楽曲との連続性を担保するため、用意できるクリップを MAX_CLIPS 個にする
		for (int i=0; i<MAX_CLIPS; i++ ) {
			clipInfoList[i] = new ClipInfo();
		}
	}

	void LateUpdate()
	{
		if (!playing) return;

		// プレイヤーの切り替えにはゆるやかに切り替わる効果があるのでその処理
		if (doMusicTransition) {
			transTimer += Time.deltaTime;
			// timeRatio can pass 1 before the check below, but Mathf.Lerp clamps it, so the volume
			// never exceeds destTransVolume.
			float timeRatio = transTimer / transDuration;

			curMusicPlayer.volume = Mathf.Lerp(0.0f, destTransVolume, timeRatio);
			// The outgoing player gets whatever the incoming one has not taken yet, so the two
			// volumes always add up to destTransVolume.
			lastMusicPlayer.volume = destTransVolume - curMusicPlayer.volume;

			if (transTimer >= transDuration) {
				doMusicTransition = false;
				lastMusicPlayer.Stop();
				curMusicPlayer.volume = destTransVolume;
			}

		}

		// 予約されているクリップがあるかどうかチェック
		if (curIdx != prevEndIdx) {

			int remain = curMusicPlayer.clip.samples - curMusicPlayer.timeSamples;//再生の残り時間

			if (checkForSwitch) {
				// The switch needs the remaining count to first rise above 60000 and then fall
				// below 40000. This stops a clip that has just started from switching at once, and
				// it re-arms after every switch.
				if (remain < 40000) {
					checkForSwitch = false;
					// 予約されているクリップがあるので、再生プレイヤーの swap と予約してある曲の再生を行う
					int nextIdx = (curIdx+1)%MAX_CLIPS;
					ClipInfo nextInfo = clipInfoList[nextIdx];
					// プレイヤー同士を swap
					AudioSource tmp = lastMusicPlayer;
					lastMusicPlayer = curMusicPlayer;
					curMusicPlayer = tmp;

					lastMusicPlayer.loop = false;		// lastMusicPlayer のループは無効にしておく

					// Freeing the finished slot lets PlayQueued see an empty previous slot and
					// start playback at once when the queue has fully drained.
					clipInfoList[curIdx].clip = null;	// 再生し終わった曲を保持している場所はお役御免なので解放しておく。

					curMusicPlayer.time = 0.0f;
					curMusicPlayer.clip = nextInfo.clip;
					curMusicPlayer.volume = nextInfo.volume;
					// Only the last queued clip can loop. A looping clip in the middle would never
					// reach its end, so the switch would never fire.
					curMusicPlayer.loop = isLastClipLoop;
					// remain is a sample count at the clip's rate. For example, with 30000 samples
					// left the next clip starts 30000 samples later, right where the old one ends.
					curMusicPlayer.Play((ulong)remain);	// 再生を開始させる。誤差がでないように前の曲の終わりからサンプル数分だけ遅らせて再生。
					
					// 楽曲情報切り替え
					curIdx = nextIdx;
				}
			}
			else {
				// With 60000 samples at 44100 Hz, this is about 1.4 seconds of clip still to play.
				if (remain > 60000) {
					checkForSwitch = true;
				}
			}
		}

		if (isLerpingVolume) {
			lerpTimer += Time.deltaTime;
			float ratio = lerpTimer / lerpDuration;
			curMusicPlayer.volume = Mathf.Lerp(srcLerpVolume, destLerpVolume, ratio);

			if (lerpTimer >= lerpDuration) {
				isLerpingVolume = false;
				curMusicPlayer.volume = destLerpVolume;
			}
		}
	}

	public void Mute(bool _isMute)
	{
		curMusicPlayer.mute = _isMute;
		lastMusicPlayer.mute = _isMute;
	}

	/// <summary>
	/// The fade only touches curMusicPlayer. A crossfade or a queued switch that runs at the same
	/// time can overwrite the volume it sets.
	/// </summary>
	public void LerpVolume(float _vol, float _duration = 0.1f)
	{
		isLerpingVolume = true;
		lerpTimer = 0.0f;
		lerpDuration = _duration;
		srcLerpVolume = curMusicPlayer.volume;
		destLerpVolume = _vol;
	}

	// 予約なしで曲の再生を行う関数
	public void PlayNoTransition(AudioClip _clip, float _vol, bool _loop)
	{
		playing = true;

		// Clearing every slot makes the previous slot empty, so the PlayQueued call below starts
		// playback at once instead of queueing.
		for (int i=0; i<MAX_CLIPS; i++ ) {
			clipInfoList[i].clip = null;
		}

		curIdx = 0;
		endIdx = 0;
		prevEndIdx = 0;

		isLastClipLoop = false;

		PlayQueued(_clip, _vol, _loop);
	}

	public void Play(AudioClip _clip, float _vol, bool _loop, float _transDuration = 0.1f)
	{
		playing = true;

		// Asking for the clip that is already playing does nothing, so the track does not restart.
		if (curMusicPlayer.isPlaying && curMusicPlayer.clip == _clip) {
			return;
		}

		doMusicTransition = false;

		if (!curMusicPlayer.isPlaying) {
			curMusicPlayer.time = 0.0f;
			curMusicPlayer.clip = _clip;
			curMusicPlayer.loop = _loop;
			curMusicPlayer.volume = _vol;
			curMusicPlayer.Play();
			return;
		}

		// The old track keeps playing on lastMusicPlayer while the new one fades in from zero
		// volume.
		AudioSource tmp = lastMusicPlayer;
		lastMusicPlayer = curMusicPlayer;
		curMusicPlayer = tmp;

		curMusicPlayer.time = 0.0f;
		curMusicPlayer.clip = _clip;
		curMusicPlayer.loop = _loop;
		curMusicPlayer.volume = 0.0f;
		curMusicPlayer.Play();

		transDuration = _transDuration;
		destTransVolume = _vol;
		transTimer = 0.0f;
		doMusicTransition = true;
	}

	// 予約ありで曲の再生を行う関数
	public void PlayQueued(AudioClip _clip, float _vol, bool _loop = false)
	{
		playing = true;

		// 予約されている曲
		ClipInfo clipInfo = clipInfoList[endIdx];

		clipInfo.volume = _vol;
		clipInfo.clip = _clip;

		int prevIdx = endIdx-1;
		prevIdx = (prevIdx<0)? MAX_CLIPS-1: prevIdx;

		ClipInfo prevInfo = clipInfoList[prevIdx];

		// With the previous slot empty, or the last clip played out, this clip starts at once.
		// Otherwise LateUpdate starts it when the earlier clip nears its end.
		if (prevInfo.clip == null || !curMusicPlayer.isPlaying) {	// 前の曲が流れてない場合はスタート。
			curIdx = endIdx;
			curMusicPlayer.time = 0.0f;
			curMusicPlayer.clip = _clip;
			curMusicPlayer.loop = _loop;
			curMusicPlayer.volume = _vol;
			curMusicPlayer.Play();
		}

		isLastClipLoop = _loop;
		prevEndIdx = endIdx;
		endIdx = (endIdx + 1) % MAX_CLIPS;
	}

	public void Stop()
	{
		playing = false;
		curMusicPlayer.Stop();
		lastMusicPlayer.Stop();
	}
}
