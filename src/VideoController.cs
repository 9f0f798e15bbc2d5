/*
 * Manages the video list and passive income. Awake loads the in-progress video and the published
 * list from PlayerPrefs under per-video key prefixes. It then grants offline views based on the
 * time since the close time written in OnDestroy. Start picks three distinct trending themes, each
 * with a known flag rolled from the theme ability level, and starts a coroutine that converts
 * views into money each frame. SaveVideos writes the same keys that LoadVideo reads, and a video
 * still in Creating is stored as absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System;

public enum VideoStatus
{
    Creating = 0,
    Editing = 1,
    Await = 2,
    Published = 3,
    Banned = 4
}

public class VideoController : MonoBehaviour
{
    [Serializable]
    public class VideoThemeContainer
    {
        [HideInInspector]
        public string name;
        public VideoTheme theme;
        public Sprite sprite;
    }

    private static VideoController instance;

    /// <summary>
    /// Static and shared: it holds three distinct trending themes, and knownThemes stays
    /// index-aligned with it.
    /// </summary>
    public static List<VideoTheme> trendThemes;
    public List<bool> knownThemes;

    public List<VideoThemeContainer> themes;

    public Sprite emptyThemeSprite;
    public Sprite unknownThemeSprite;

    public GameObject additionalViewsButton;
    public Text additionalViewsText;
    /// <summary>
    /// Offline views stay pending here until GetAdditionalMoney claims them.
    /// </summary>
    int additionalViews = 0;

    public AudioSource banSound;
    public AudioSource publishSound;

    public VideoPanel videoPanelPrefab;

    public GameObject themeLabel;
    public Transform themeLabelContainer;

    public List<Video> videos;
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public Video videoInProgress;

    public static VideoController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<VideoController>();
            }

            return instance;
        }
    }

    /// <summary>
    /// The count of VideoTheme values, set in Awake. It serves as the exclusive upper bound for
    /// random theme picks.
    /// </summary>
    public int themesCount
    {
        get; private set;
    }

    void OnValidate()
    {
        // Creates one container per enum value only when the list is empty. The loop below then
        // forces each entry's theme to its index and its name to the enum name.
        if (themes == null || themes.Count == 0)
        {
            int count = Enum.GetNames(typeof(VideoTheme)).Length;
            themes = new List<VideoThemeContainer>(count);

            for (int i = 0; i < count; i++)
            {
                themes.Add(new VideoThemeContainer());
            }
        }

        for (int i = 0; i < themes.Count; i++)
        {
            themes[i].theme = (VideoTheme)i;
            themes[i].name = themes[i].theme.ToString();
        }
    }

    void Awake()
    {
        themesCount = Enum.GetNames(typeof(VideoTheme)).Length;
        videos = new List<Video>();

        LoadVideos();
        // LoadVideos runs first, so the offline rate counts the saved videos.
        AdditionalMoney();

        UIController.Instance.UpdateSubs();
    }

    void AdditionalMoney()
    {
        if (PlayerPrefs.HasKey("lastGameOpening"))
        {
            // This is the DateTime.ToBinary string written by OnDestroy.
            long binaryTime = Convert.ToInt64(PlayerPrefs.GetString("lastGameOpening"));
            DateTime lastGameOpeningTime = DateTime.FromBinary(binaryTime);
            TimeSpan timeSpan = DateTime.Now.Subtract(lastGameOpeningTime);
            float totalMinutes = (float)timeSpan.TotalMinutes;

            // The in-game rate of (1 + videos/4) views a minute, for at least one minute; with 4
            // videos and 10 minutes away this gives 20.
            additionalViews = (int)((1.0f + videos.Count / 4.0f) * Mathf.Max(totalMinutes, 1));

            if (additionalViews > 0)
            {
                additionalViewsText.text = "YOU'VE GOT " + additionalViews + " NEW VIEWS";
                additionalViewsButton.SetActive(true);
            }
        }
    }

    public void GetAdditionalMoney()
    {
        // Each view is credited as one unit of money.
        LANRIDOR.GameManager.Instance.AddMoney(additionalViews);
        additionalViews = 0;
        additionalViewsButton.SetActive(false);
    }

    void Start()
    {
        trendThemes = new List<VideoTheme>(3);
        knownThemes = new List<bool>(3);

        // Redraws until three distinct themes are found; this needs at least three VideoTheme
        // values to finish.
        while (trendThemes.Count < 3)
        {
            VideoTheme theme = (VideoTheme)UnityEngine.Random.Range(0, themesCount);
            if (!trendThemes.Contains(theme))
            {
                trendThemes.Add(theme);
                // A known flag is added only together with its theme, which keeps the two lists
                // aligned.
                knownThemes.Add(KnownTheme());
            }
        }

        StartCoroutine(AddViews());
        UIController.Instance.UpdateMoney();
    }

    void OnDestroy()
    {
        // Recorded on close so the next session can compute the offline views.
        PlayerPrefs.SetString("lastGameOpening", DateTime.Now.ToBinary().ToString());
    }
    
    public void NewTrend()
    {
        int i = UnityEngine.Random.Range(0, trendThemes.Count);

        VideoTheme previousTheme = trendThemes[i];
        // The old theme is still in the list, so Contains rejects it, and the loop ends only once
        // a different unused theme is found. This needs at least four themes.
        while (trendThemes[i] == previousTheme)
        {
            VideoTheme theme = (VideoTheme)UnityEngine.Random.Range(0, themesCount);
            if (!trendThemes.Contains(theme))
            {
                trendThemes[i] = theme;
            }
        }

        knownThemes[i] = KnownTheme();
    }

    bool KnownTheme()
    {
        float themeLevel = Player.Instance.GetAbility<ThemeAbility>().level;
        // Level 0 gives a 15% chance, level 3 gives 30%, and from level 17 the chance is 100%.
        float chance = 0.15f + 0.05f * themeLevel;
        return UnityEngine.Random.value <= chance;
    }

    void LoadVideos()
    {
        videoInProgress = LoadVideo("inProgress");
        // GetInt returns 0 for a missing key, so a fresh install loads no videos.
        int videosCount = PlayerPrefs.GetInt("videosCount");
        for (int i = 0; i < videosCount; i++)
        {
            videos.Add(LoadVideo("video_" + i));
        }
    }

    Video LoadVideo(string prefix)
    {
        // The exists flag is written by SaveVideo. A missing or zero flag makes the method return
        // null.
        bool exists = PlayerPrefs.GetInt(prefix + "_exists") != 0;
        if (exists)
        {
            Video video = new Video();
            video.name = PlayerPrefs.GetString(prefix + "_name", "VIDEO NAME");
            video.themes[0] = (VideoTheme)PlayerPrefs.GetInt(prefix + "_theme1");
            video.themes[1] = (VideoTheme)PlayerPrefs.GetInt(prefix + "_theme2");
            video.status = (VideoStatus)PlayerPrefs.GetInt(prefix + "_status");
            video.views = PlayerPrefs.GetInt(prefix + "_views");
            video.subscribers = PlayerPrefs.GetInt(prefix + "_subscribers");
            long createdTime = Convert.ToInt64(PlayerPrefs.GetString(prefix + "_createdTime"));
            video.createdTime = DateTime.FromBinary(createdTime);
            video.editingDuration = PlayerPrefs.GetFloat(prefix + "_editingDuration");
            return video;
        }

        return null;
    }

    public void SaveVideos()
    {
        // Videos still being created are not persisted; the slot is marked absent, so the next
        // load yields null.
        if (videoInProgress != null && videoInProgress.status != VideoStatus.Creating)
        {
            SaveVideo(videoInProgress, "inProgress");
        }
        else
        {
            SaveVideo(null, "inProgress");
        }

        // Keys for indices beyond the new count are left behind but never read, because loading
        // stops at videosCount.
        PlayerPrefs.SetInt("videosCount", videos.Count);
        for (int i = 0; i < videos.Count; i++)
        {
            SaveVideo(videos[i], "video_" + i);
        }
    }

    void SaveVideo(Video video, string prefix)
    {
        PlayerPrefs.SetInt(prefix + "_exists", video == null ? 0 : 1);
        if (video != null)
        {
            PlayerPrefs.SetString(prefix + "_name", video.name);
            PlayerPrefs.SetInt(prefix + "_theme1", (int)video.themes[0]);
            PlayerPrefs.SetInt(prefix + "_theme2", (int)video.themes[1]);
            PlayerPrefs.SetInt(prefix + "_status", (int)video.status);
            PlayerPrefs.SetInt(prefix + "_views", video.views);
            PlayerPrefs.SetInt(prefix + "_subscribers", video.subscribers);
            PlayerPrefs.SetString(prefix + "_createdTime", video.createdTime.ToBinary().ToString());
            PlayerPrefs.SetFloat(prefix + "_editingDuration", video.editingDuration);
        }
    }

    public void AddVideo()
    {
        videos.Add(videoInProgress);
        videoInProgress = null;
    }

    public VideoPanel PushVideoPanel(Video video, Transform target)
    {
        // The panel is created under the target, then reset to the target's origin at unit scale.
        VideoPanel panel = Instantiate(videoPanelPrefab, target);
        panel.transform.localPosition = Vector3.zero;
        panel.transform.localScale = Vector3.one;
        panel.video = video;
        return panel;
    }



    IEnumerator AddViews()
    {
        float add = 0;
        while (true)
        {
            // The rate is (1 + videos/4) per minute, spread over seconds of scaled time, so income
            // pauses while timeScale is zero. With 4 videos that is 2 per minute, one unit every
            // 30 seconds. The remainder carries over, and at most one unit is credited per frame.
            add += (1.0f + videos.Count / 4.0f) / 60 * Time.deltaTime;
            if (add >= 1)
            {
                LANRIDOR.GameManager.Instance.AddMoney(1);
                add -= 1;
            }
            yield return 0;
        }
    }

}
