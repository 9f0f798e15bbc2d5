/*
 * Shows one Video as a card and moves it from Creating to Editing, then Await, then Published or
 * Banned. Update runs every frame to refresh text, theme images and progress, and it switches an
 * Editing video to Await once the fill reaches 1. Action handles the main button. The static
 * fields are shared by all panels: SetUnbanTarget must be called before Unban, and lastPublishTime
 * throttles CheckPublish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using LANRIDOR;

public class VideoPanel : MonoBehaviour
{
	public static VideoPanel unbanTarget;
	
	[Serializable]
	public class VideoStatusButton
	{
		[HideInInspector]
		public string name;

		[HideInInspector]
		public VideoStatus status;
		public GameObject button;
	}

	public static float lastPublishTime;

	public List<VideoStatusButton> buttons;
	public GameObject blockedButton;

	public Text buttonText;
	public Image progressImage;
	public GameObject bannedButton;

	public Video video;

	public InputField nameText;

	public VideoThemeSelecter[] themeImages;
	public Text viewsText;
	public Text subscribersText;

	public static void Unban()
	{
		unbanTarget.video.status = VideoStatus.Published;
		VideoController.Instance.SaveVideos();
	}
	
	void OnValidate()
	{
		// Keeps one button entry per VideoStatus value, and entry i is given status
		// (VideoStatus)i, so Update can show exactly the button that matches the status.
		var values = Enum.GetNames (typeof(VideoStatus)).Length;

		if (buttons.Count != values) {
			buttons = new List<VideoStatusButton> ();
			for (int i = 0; i < values; ++i) {
				buttons.Add (new VideoStatusButton ());
			}
		}

		for (int i = 0; i < values; ++i) {
			buttons [i].status = (VideoStatus)i;
			buttons [i].name = buttons [i].status.ToString ();
		}
	}

	void Awake()
	{
		// Indexes themeImages by theme slot, so the array needs at least as many entries as the
		// video has themes.
		for (int i = 0; i < video.themes.Count; ++i) {
			themeImages [i].theme = null;
			themeImages [i].Initialize ();
		}
		bannedButton.SetActive (false);
	}

	void Start()
	{
		nameText.textComponent.text = video.name;
		nameText.text = video.name;
	}

	void OnEnable ()
	{
		Update ();
	}

	public void Update ()
	{
		nameText.interactable = video.status == VideoStatus.Creating;

		for (int i = 0; i < video.themes.Count; ++i) {
			if (video.status != VideoStatus.Creating)
			{
				themeImages[i].tapable=false;
			}
			if (themeImages [i].theme != video.themes [i]) {
				themeImages[i].theme = video.themes[i];
				themeImages [i].Initialize ();
			}
		}
		
		if (video.themes [0] != null && video.themes [1] != null)
			blockedButton.SetActive (false);
		else
			blockedButton.SetActive (true);
		
		foreach (var b in buttons) 
		{
			b.button.SetActive(b.status == video.status);
		}

		switch(video.status)
		{
			case VideoStatus.Creating:

				if (video.themes[0] != null && video.themes[1] != null)
				{
					var editingDuration = Player.Instance.GetAbility<MakeVideoAbility>().EditingDuration();
					// This works out to editingDuration seconds. Only the Minutes and Seconds
					// parts are shown, so 90 s reads 01:30.
					var duration = new TimeSpan(DateTime.Now.AddSeconds(editingDuration).Subtract(DateTime.Now).Ticks);
					buttonText.text = "CREATE VIDEO:\n" + string.Format("{0:D2}:{1:D2}",duration.Minutes, duration.Seconds);
				}
				else
					buttonText.text = string.Empty;

				break;
			case VideoStatus.Editing:
					// Gives the remaining time with one extra second. For a 60 s edit with 30 s
					// left, the fill is (60-30)/60 = 0.5.
					var timeSpan = new TimeSpan(video.createdTime.AddSeconds(video.editingDuration + 1).Subtract(DateTime.Now).Ticks);
					buttonText.text = string.Format("{0:D2}:{1:D2}",timeSpan.Minutes, timeSpan.Seconds);

					var seconds = (float)timeSpan.TotalSeconds;
					
					this.progressImage.fillAmount = (video.editingDuration - seconds) / video.editingDuration;
					if (progressImage.fillAmount >= 1f)
					{
						video.status =  VideoStatus.Await;
						// Runs the Await branch in the same frame so that the button reads PUBLISH
						// at once.
						Update();
					}

				break;
			case VideoStatus.Await:
				buttonText.text = "PUBLISH";
				break;
			case VideoStatus.Published:
				buttonText.text = string.Empty;
				viewsText.text = "+" + video.views;
				subscribersText.text = "+" + video.subscribers;
				if (bannedButton.activeSelf)
					bannedButton.SetActive(false);

				break;
			case VideoStatus.Banned:
				buttonText.text = string.Empty;
				if (!bannedButton.activeSelf)
					bannedButton.SetActive(true);

				break;
		}
	}

	public void ChangeName(string videoName)
	{
		video.name = videoName;
	}

	public void Action()
	{
		switch(video.status)
		{
			case VideoStatus.Creating:
				if (video.themes[0] != null && video.themes[1] != null)
				{
					video.status = VideoStatus.Editing;
					video.StartEdit ();

					CaptureVideoScreen.Instance.StartEditing();
				}

				break;
			case VideoStatus.Await:
				if (video.themes.Contains(VideoTheme.Shock))
				{
					// The ban chance drops by 0.065 per Shock level: level 5 gives 0.425.
					var chance = 0.75f - 0.065f*Player.Instance.GetAbility<ShockAbility>().level;

					if (UnityEngine.Random.value <= chance)
					{
						video.status = VideoStatus.Banned;
						VideoController.Instance.banSound.Play();
					}
					else
					{
						video.status = VideoStatus.Published;
						VideoController.Instance.publishSound.Play();

						CheckPublish();
					}
				}
				else
				{
					video.status = VideoStatus.Published;
					VideoController.Instance.publishSound.Play();

					CheckPublish();
				}

				// Runs after either branch, so banned videos also get views and subscribers
				// computed and saved.
				video.Publish();

				VideoController.Instance.AddVideo();
				VideoController.Instance.SaveVideos();

				UIController.Instance.UpdateMoney();
				Update();
				break;
		}
	}

	void CheckPublish()
	{
		// lastPublishTime starts at 0, so publishing only triggers the show after 150 s of real
		// time, and then at most once per 150 s across all panels.
		if (lastPublishTime + 150f < Time.realtimeSinceStartup)
		{
			GBNHZshow.Instance.Show("missiontrigger1");
			lastPublishTime = Time.realtimeSinceStartup;
		}
	}

	public  void SetUnbanTarget()
	{
		unbanTarget = this;
	}

}
