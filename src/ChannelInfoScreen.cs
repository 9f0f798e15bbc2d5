/*
 * Initialize loads the saved channel name once into every name label. Each enable counts how often
 * each theme occurs across all videos, ranks the themes by count, fills the theme icons from the
 * top and shows the video total. ChangeName saves the first label's text under the same key.
 */
using UnityEngine;
using System.Collections.Generic;
using UI = UnityEngine.UI;

public class ChannelInfoScreen : GameScreen
{
    public class ThemesRating
    {
        public VideoTheme theme;
        public int count;
    }

    public VideoThemeSelecter[] topThemesIcons;
    public UI.Text[] channelNameTexts;
    public UI.Text videosCountText;
    public string channelName = "Vlog";

    public override void Initialize()
    {
        if(!initialized)
        {
            channelName = PlayerPrefs.GetString("channelName", channelName);
            foreach (var e in channelNameTexts)
            {
                e.text = channelName;
            }
            initialized = true;
        }
    }

    void OnEnable()
    {
        List<ThemesRating> topThemes = new List<ThemesRating>();

        foreach (var v in VideoController.Instance.videos)
        {
            foreach (var t in v.themes)
            {
                // This linear search keeps one tally per distinct theme, and a theme listed twice
                // on one video counts twice.
                ThemesRating rating = topThemes.Find(o => o.theme == t);
                if (rating == null)
                {
                    rating = new ThemesRating();
                    rating.theme = (VideoTheme)t;
                    topThemes.Add(rating);
                }
                rating.count++;
            }
        }

        // This sorts by count, highest first, and since List.Sort is unstable, tied themes can
        // land in any order.
        topThemes.Sort((x, y) => (x.count == y.count) ? 0 : ((x.count > y.count) ? -1 : 1));

        for (int i = 0; i < topThemesIcons.Length; i++)
        {
            // With 3 icons and 2 themes, icon 2 gets a null theme.
            if (i > topThemes.Count - 1)
                topThemesIcons[i].theme = null;
            else
                topThemesIcons[i].theme = topThemes[i].theme;
            topThemesIcons[i].Initialize();
        }
        videosCountText.text = VideoController.Instance.videos.Count.ToString();
    }

    public void ChangeName()
    {
        PlayerPrefs.SetString("channelName", channelNameTexts[0].text);
    }
}
