/*
 * Runs the screen where a video is created and edited. On enable it reuses or creates the panel
 * for the in-progress video and refreshes the trending theme selectors. Each frame it eases the
 * panel and the editing info toward targets chosen by the video's status. OnEnable does nothing
 * until Initialize has built the theme selectors. On disable, a published or banned video's panel
 * moves to the channel, every theme selector is reactivated and a new trend starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaptureVideoScreen : GameScreen
{

	/// <summary>
	/// Filled lazily by Instance through FindObjectOfType, and stays null if the scene has no such
	/// component.
	/// </summary>
	static CaptureVideoScreen instance;

	public Transform videoPanelTarget;
	public Transform videoPanelEditingTarget;
	public GameObject doubleVideoViews;

	public Image editingBackground;
	public VideoThemeSelecter firstSelecter;

	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public VideoPanel videoPanel;
	public Transform editingInfo;

	public float backgroundAlphaDuration = 1;
	/// <summary>
	/// Fraction from 0 to 1 of backgroundAlphaDuration elapsed since the video was created; it
	/// becomes the editing background's alpha.
	/// </summary>
	float backgroundAlphaProgress = 0;

	public VideoThemeSelecter[] trending;
	public bool doubled = false;

	public static CaptureVideoScreen Instance {
		get {
			if (instance == null) {
				instance = GameObject.FindObjectOfType<CaptureVideoScreen> ();
			}
			return instance;
		}
	}

	public override void Initialize ()
	{
		if (!initialized) {
			InitializeThemes();
			initialized = true;
		}
	}

	void OnEnable(){

		if (!initialized) {
			return;
		}
		CheckVideoPanel ();
		UpdateThemesScreen ();
		// Called directly so positions and background match the current status on the enabling
		// frame instead of one frame later.
		Update ();
	}

	void OnDisable(){

		if (videoPanel != null) {

			if (videoPanel.video.status == VideoStatus.Published || videoPanel.video.status == VideoStatus.Banned) {
				UIController.Instance.MoveVideoPanelToChannel(videoPanel);
				VideoThemeSelecter [] clearSelecters = firstSelecter.transform.parent.GetComponentsInChildren<VideoThemeSelecter>(true);
				foreach (VideoThemeSelecter curSelecter in clearSelecters) {
					curSelecter.gameObject.SetActive(true);
				}
				VideoController.Instance.NewTrend();
			}
		}
	}

	void Update(){

		if (videoPanel!= null) {

			if (videoPanel.video.status == VideoStatus.Creating) {
				editingBackground.gameObject.SetActive(false);
				// Lerping by deltaTime*8 each frame eases the info toward x = -1000, off to the
				// left.
				editingInfo.localPosition = Vector3.Lerp (editingInfo.localPosition, Vector3.left * 1000, Time.deltaTime * 8);
			} else {
				Color targetBackgroundColor = Color.white;

				if (videoPanel.video.status == VideoStatus.Editing) {
					System.TimeSpan duration = System.DateTime.Now.Subtract(videoPanel.video.createdTime);

					// With the default duration of 1, half a second after creation gives alpha
					// 0.5; from one second on it is clamped at 1.
					backgroundAlphaProgress = Mathf.Clamp01((float)duration.TotalSeconds / backgroundAlphaDuration);

					targetBackgroundColor.a = backgroundAlphaProgress;

					editingInfo.localPosition = Vector3.Lerp (editingInfo.localPosition, Vector3.zero, Time.deltaTime * 8);
				} else {
					editingInfo.localPosition = Vector3.Lerp (editingInfo.localPosition, Vector3.left * 1000, Time.deltaTime * 8);
				}

				if(videoPanel.video.status == VideoStatus.Published && !doubled){
					doubleVideoViews.SetActive(true);
				} else {
					doubleVideoViews.SetActive(false);
				}

				editingBackground.color = targetBackgroundColor;
				editingBackground.gameObject.SetActive(true);

				// Reparenting happens only on the first non-Creating frame; after that the parent
				// already matches.
				if (videoPanel.transform.parent != videoPanelEditingTarget.transform) {
					StartEditing();
				}
				videoPanel.transform.localPosition = Vector3.Lerp (videoPanel.transform.localPosition, Vector3.zero, Time.deltaTime * 4);
			}
		}
	}

	void CheckVideoPanel(){

		Video newVideo = null;
		if (videoPanel == null) {
			newVideo = VideoController.Instance.videoInProgress;
			if (newVideo == null) {
				newVideo = new Video ();
				newVideo.name = "VIDEO NAME #" + (VideoController.Instance.videos.Count + 1);
				VideoController.Instance.videoInProgress = newVideo;
				videoPanel = VideoController.Instance.PushVideoPanel (newVideo, videoPanelTarget);

				doubled = false;
			} else {
				// A video already past Creating goes straight under the editing target at zero,
				// skipping the slide in.
				if (newVideo.status != VideoStatus.Creating) {
					videoPanel = VideoController.Instance.PushVideoPanel (newVideo, videoPanelEditingTarget);
					videoPanel.transform.localPosition = Vector3.zero;
				} else {
					videoPanel = VideoController.Instance.PushVideoPanel (newVideo, videoPanelTarget);
				}
			}
		}

		// Runs whether the panel is new or reused, so its selectors are tapable again each time
		// the screen opens.
		VideoThemeSelecter [] videoPanelSelecters = videoPanel.GetComponentsInChildren<VideoThemeSelecter>(true);
		foreach (VideoThemeSelecter curSelecter in videoPanelSelecters) {
			curSelecter.tapable = true;
		}
		videoPanel.Update ();
	}

	void UpdateThemesScreen(){

		// knownThemes and trendThemes must have at least trending.Length entries.
		for (int i=0; i<trending.Length; i++) {
			if(VideoController.Instance.knownThemes[i]){
				trending[i].theme = VideoController.trendThemes[i];
			} else {
				trending[i].theme = null;
			}
			trending[i].Initialize();
		}
	}

	void InitializeThemes(){
		firstSelecter.theme = VideoTheme.Science;
		firstSelecter.tapable = true;
		firstSelecter.Initialize ();

		// The original selector keeps Science; clones take enum values 1 up to themesCount - 1
		// under the same parent.
		for (int i=1; i<VideoController.Instance.themesCount; i++) {
			VideoThemeSelecter newSelecter = Object.Instantiate(firstSelecter, firstSelecter.transform.parent);
			newSelecter.theme = (VideoTheme)i;
			newSelecter.tapable = true;
			newSelecter.Initialize();
		}
	}

	public void StartEditing(){
		// Assigning parent keeps the world position, so Update's lerp of localPosition toward zero
		// shows as a slide into place.
		videoPanel.transform.parent = videoPanelEditingTarget.transform;
	}
}
