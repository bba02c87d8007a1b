/*
 * Builds a scrollable leaderboard in which each row shows a name, a rank, a score and a header
 * image. The header image is fetched in the background. The panel controller wires panel fade
 * events to slide and fade the panel. After each fade-in it starts a waiting coroutine that
 * requests the global leaderboard (outside the editor), shows a connecting overlay and waits up to
 * 10 seconds. If InitLeaderboard delivers users first, it clears isWaitingLeaderboardData, and the
 * wait ends. Otherwise the coroutine shows an error and sets blockLeaderboardInit, so late data is
 * ignored until the next fade-in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
public class LeaderboardEntry : MonoBehaviour
{
	public exSpriteFont username;
	public exSpriteFont rank;
	public exSpriteFont score;
	public exSprite header;

	public exTextureInfo headerPH;
	
	/// <summary>
	/// Text is set at once, and the placeholder header shows until the download coroutine swaps in
	/// the fetched image.
	/// </summary>
	public void Init(string _username, string _rank, string _score, string _headerURL)
	{
		username.text = _username;
		rank.text = _rank;
		score.text = _score;
		header.textureInfo = headerPH;
		StartCoroutine(DownloadAndUpdateHeader(_headerURL));
	}
	
	/// <summary>
	/// After the request finishes, it wraps the downloaded texture in a new exTextureInfo whose raw
	/// and display sizes both equal the texture's pixel size, covering the whole image.
	/// </summary>
	IEnumerator DownloadAndUpdateHeader(string _headerURL)
	{
		WWW downloadHeader = new WWW(_headerURL);
		yield return downloadHeader;
		
		exTextureInfo headerTI = ScriptableObject.CreateInstance(typeof(exTextureInfo)) as exTextureInfo;
		Texture2D texture = downloadHeader.texture;
		headerTI.rawWidth = texture.width;
		headerTI.rawHeight = texture.height;
		headerTI.width = texture.width;
		headerTI.height = texture.height;
		headerTI.texture = texture;
		
		header.textureInfo = headerTI;
	}
}

public class LeaderboardPanelCtrl : MonoBehaviour
{
	public GameObject entryPrefab;
	public exSpriteFont txtConnectionError;
	
	exUIScrollView scrollView;
	exClipping clipping;
	exSpriteColorController colorController;
	/// <summary>
	/// elementList lets ClearEntries unregister and destroy every row, and elementCount drives each
	/// new row's vertical position in AddEntry.
	/// </summary>
	List<GameObject> elementList = new List<GameObject>();
	int elementCount;
	
	
	/// <summary>
	/// isWaitingLeaderboardData is set by the waiting coroutine and cleared by InitLeaderboard to
	/// end the wait early. blockLeaderboardInit is set after the 10-second timeout and cleared when
	/// a new wait starts.
	/// </summary>
	bool isWaitingLeaderboardData;
	bool blockLeaderboardInit;
	
	void Awake()
	{
		scrollView = GetComponentInChildren<exUIScrollView>();
		clipping = GetComponentInChildren<exClipping>();
		colorController = GetComponent<exSpriteColorController>();
		
		txtConnectionError.enabled = false;
	}
	
	/// <summary>
	/// Fade-in moves x from -1000 to 0 and alpha from 0 to 1 with the ratio, and fade-out mirrors
	/// this toward x 1000. For example, a fade-in ratio of 0.25 gives x -750 and alpha 0.25.
	/// </summary>
	public void Init()
	{
		exUIPanel panel = GetComponent<exUIPanel>();
		if(panel)
		{
			panel.AddEventListener("onFadeIn", (_event) => {
				exUIRatioEvent e = _event as exUIRatioEvent;
				transform.position = Vector3.Lerp(new Vector3(-1000, 0), new Vector3(0, 0),
					e.ratio);
				if(colorController)
				{
					colorController.color = new Color(1, 1, 1, e.ratio);
				}
			});
			panel.AddEventListener("onFadeOut", (_event) => {
				exUIRatioEvent e = _event as exUIRatioEvent;
				transform.position = Vector3.Lerp(new Vector3(0, 0), new Vector3(1000, 0),
					e.ratio);
				if(colorController)
				{
					colorController.color = new Color(1, 1, 1, 1-e.ratio);
				}
			});
			// Every opening clears the old rows and error text and starts fully transparent, so
			// the onFadeIn ratio alone controls visibility.
			panel.AddEventListener("onStartFadeIn", (_event) => {
				panel.gameObject.SetActive(true);
				transform.position = Vector3.zero;
				Metrics.PageBegin("LeaderboardPanel");
				
				ShowConnectionError(false);
				ClearEntries();
				
				if(colorController)
				{
					colorController.color = new Color(1, 1, 1, 0);
				}
			});
			
			// Stopping by name before starting keeps only one waiting coroutine alive when the
			// panel reopens. The string overload of StopCoroutine only stops coroutines started by
			// name.
			panel.AddEventListener("onFinishFadeIn", (_event) => {
				StopCoroutine("ShowLeaderboardConnecting_CO");
				StartCoroutine("ShowLeaderboardConnecting_CO");
			});
			
			
			panel.AddEventListener("onFinishFadeOut", (_event) => {
				transform.position = new Vector3(2000, 0, 0);
				Metrics.PageEnd("LeaderboardPanel");
				panel.gameObject.SetActive(false);
			});
		}
	}
	
	public void Reset()
	{
		elementCount = 0;
	}
	
	/// <summary>
	/// Ignored once the timeout has blocked it. Clearing the flag makes the waiting loop exit on
	/// its next frame check. The shown rank is _rankOffset plus the index, plus one in AddEntry, so
	/// offset 20 with i 0 shows "21".
	/// </summary>
	public void InitLeaderboard(ArrayList _users, int _rankOffset)
	{
		if(blockLeaderboardInit == true) return;
		isWaitingLeaderboardData = false;
		StartCoroutine("HideLeaderboardConnecting_CO");
		
		ClearEntries();
		for (int i = 0; i < _users.Count; i++) 
		{
			KTUser user = (KTUser)_users[i];
			AddEntry(user, i+_rankOffset);
		}
	}

	/// <summary>
	/// Row n is centred at -(n*h + n*10 + h/2), and the content height is that value plus h plus
	/// 10. With h 100, row 1 is centred at -160, and the content height becomes 270.
	/// </summary>
	void AddEntry(KTUser _user, int _rank)
	{
		
		GameObject go = Instantiate(entryPrefab) as GameObject;
		LeaderboardEntry entry = go.GetComponent<LeaderboardEntry>();
		exUIControl entryControl = go.GetComponent<exUIControl>();
		
		entry.Init(_user.nickname, (_rank+1).ToString(), _user.score, _user.headerUrl);
		
		Vector2 itemSize = new Vector2(entryControl.width, entryControl.height);
		float spacing = 10;
		float contentHeight = elementCount*itemSize.y
			+ (elementCount == 0 ? 0:elementCount*spacing);
		contentHeight += itemSize.y*0.5f;
		
       	/* Reposition the center */
       	entry.transform.parent = scrollView.contentAnchor.transform;
		entry.transform.localPosition = new Vector3(0, -contentHeight, entry.transform.position.z);
		
		/* resize the content */
		scrollView.contentSize = new Vector2(entryControl.width, contentHeight+(itemSize.y)+spacing);

        /* Hook up all of the entry widgets to the UI management */
		MainMenuStage.inst.uiLayer.Add(go);
		
		// Registering with the color controller lets the panel's fade alpha reach rows added after
		// the panel opened.
		colorController.RegisterColor(go);
		
		/* Hook the widget to the clipping system */
		clipping.Add(go);
		
		/* Register the entry with the scrollview */
		scrollView.AddChild(entryControl);
		
		elementList.Add(go);
		elementCount++;
	}
	
	/// <summary>
	/// Each row is removed from clipping and the scroll view before Destroy, so neither keeps a
	/// reference to the destroyed control.
	/// </summary>
	void ClearEntries()
	{
		for(int i=0; i<elementList.Count; i++)
		{
			GameObject go = elementList[i];
			
			clipping.Remove(go);
			scrollView.RemoveChild(go.GetComponent<exUIControl>());
			Destroy(go);
		}
		
		elementList.Clear();
		
		elementCount = 0;
		
		colorController.RemoveNullSprites();
	}
	void OnBack(exUIEvent _event)
	{
		MainMenuStage.inst.ui.GoTo(MainMenuStageUI.PanelType.Prepare);
	}

	/// <summary>
	/// The UI manager stays disabled while the overlay fades in for 0.3 s. The loop adds
	/// Time.deltaTime each frame until 10 seconds pass. On timeout it hides the overlay, shows the
	/// error and blocks late InitLeaderboard calls.
	/// </summary>
	IEnumerator ShowLeaderboardConnecting_CO()
	{
		isWaitingLeaderboardData = true;
		blockLeaderboardInit = false;
		
		exUIMng.inst.enabled = false;
		if(Application.isEditor == false)
		{
			Game.ktPlayCtrl.ShowGlobalLeaderboard();
		}
		
		yield return StartCoroutine(Game.connecting.Fade(true, 0.3f));
		float timer = 0;
		while(timer < 10)
		{
			timer += Time.deltaTime;
			if(isWaitingLeaderboardData == false) yield break;
			yield return 0;
			Debug.Log("timer: "+timer);
		}
		
		StartCoroutine("HideLeaderboardConnecting_CO");
		ShowConnectionError(true);
		blockLeaderboardInit = true;
	}
	
	/// <summary>
	/// The UI manager is re-enabled only after the overlay has fully faded out.
	/// </summary>
	IEnumerator HideLeaderboardConnecting_CO()
	{
		yield return StartCoroutine(Game.connecting.Fade(false, 0.3f));
		
		exUIMng.inst.enabled = true;
	}
	
	void ShowConnectionError(bool _show)
	{
		txtConnectionError.enabled = _show;
	}
}
