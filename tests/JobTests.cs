/*
 * Each test calls Game.Start, which clears PlayerPrefs and loads the Game scene; passing true
 * stores tutorialShown, so PLAY goes straight to the game. The tests then drive the scene with
 * console commands through Game.Do, which steps a tenth of a second after each command, and read
 * the results through the Instance singletons, PlayerPrefs and the captured console output.
 * Game.Restart reloads the scene but keeps PlayerPrefs, which lets a test check that a value
 * survives a new start. PlayerPrefs, Time.timeScale and VideoController.trendThemes are static and
 * shared, so the tests must not run in parallel, as Game.cs declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANRIDOR;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = LANRIDOR.GameManager.GameState;

/// <summary>One test for each thing the player does, played on the example's scene.</summary>
public class JobTests
{
    [Fact]
    public void StartLoadsTheSavedChannelIntoTheMenu()
    {
        Game.Start();
        Game.Manager.AddMoney(5);
        Game.Videos.videos.Add(new Video(VideoTheme.Games, VideoTheme.Music, 30, 0) { status = VideoStatus.Published, views = 7, subscribers = 2 });
        Game.Videos.SaveVideos();
        Player.Instance.GetAbility<CharismaAbility>().level = 2;

        // Restart builds every object anew, so each assertion below can pass only if the values
        // set above were saved and loaded back.
        Game.Restart();

        Assert.Equal(State.Menu, Game.Manager.state);
        Assert.False(Game.Manager.loadingPanel.activeSelf);
        Assert.Equal("12", UIController.Instance.moneyCounters[0].text);
        Assert.Equal("2", UIController.Instance.subsCounters[0].text);
        Assert.Equal(VideoTheme.Music, Game.Videos.videos[0].themes[1]);
        Assert.Equal(2, Player.Instance.GetAbility<CharismaAbility>().level);
    }

    [Fact]
    public void ButtonsSwitchScreensAndMusic()
    {
        Game.Start(true);
        Assert.True(Game.Manager.music.isPlaying);
        Assert.False(Game.Manager.gameMusic.isPlaying);

        Game.Do("tap PLAY");
        Assert.Equal(State.Game, Game.Manager.state);
        Assert.True(Game.Manager.gameMusic.isPlaying);
        Assert.False(Game.Manager.music.isPlaying);
        Assert.Null(GameObject.Find("Menu"));

        // Each entry holds the button to tap, the state name expected while that screen is open
        // and the timeScale expected there: 0 means scaled time stops, 1 means it keeps running.
        string[][] trips = { new[] { "SHOP", "Shop", "0" }, new[] { "PAUSE", "Pause", "0" }, new[] { "MAP", "Map", "0" }, new[] { "SKILLS", "Skills", "1" }, new[] { "CHANNEL", "Channel", "1" } };
        foreach (string[] trip in trips)
        {
            Game.Do("tap " + trip[0]);
            Assert.Equal(trip[1], Game.Manager.state.ToString());
            Assert.Null(GameObject.Find("Game"));
            Assert.Equal(float.Parse(trip[2]), Time.timeScale);
            // The pause screen is left with RESUME and every other screen with BACK; either way
            // the state must go back to Game with timeScale 1.
            Game.Do(trip[0] == "PAUSE" ? "tap RESUME" : "tap BACK");
            Assert.Equal(State.Game, Game.Manager.state);
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void TutorialShowsOnceBeforeTheGame()
    {
        Game.Start();
        Game.Do("tap PLAY");
        Assert.Equal(State.Tutorial, Game.Manager.state);
        Tutorial tutorial = UnityEngine.Object.FindObjectOfType<Tutorial>();
        // NEXT is tapped once for each panel, and each panel must be active before its tap, so the
        // last tap ends the tutorial.
        for (int i = 0; i < tutorial.panels.Length; i++)
        {
            Assert.True(tutorial.panels[i].activeSelf);
            Game.Do("tap NEXT");
        }
        Assert.Equal(State.Game, Game.Manager.state);

        // Restart keeps PlayerPrefs, so the tutorial is expected to be marked as shown and the
        // second PLAY goes straight to the game.
        Game.Restart();
        Game.Do("tap PLAY");
        Assert.Equal(State.Game, Game.Manager.state);
    }

    [Fact]
    public void AVideoIsPickedNamedEditedAndPublished()
    {
        Game.Start(true);
        Game.Do("tap PLAY", "tap VIDEO", "tap Science", "tap CREATE");
        Video video = Game.Videos.videoInProgress;
        Assert.Equal(VideoStatus.Creating, video.status);
        Assert.Equal(CaptureVideoScreen.Instance.videoPanelTarget, CaptureVideoScreen.Instance.videoPanel.transform.parent);
        Assert.False(CaptureVideoScreen.Instance.editingBackground.gameObject.activeSelf);

        // Both topic slots are full after Games, so tapping Music must leave the pair unchanged.
        Game.Do("tap Games", "tap Music");
        Assert.Equal(new VideoTheme?[] { VideoTheme.Science, VideoTheme.Games }, video.themes);
        Assert.False(CaptureVideoScreen.Instance.firstSelecter.gameObject.activeSelf);
        // Tapping the first slot clears only that slot, and the next topic tapped fills it again.
        Game.Do("tap Topic1");
        Assert.Equal(new VideoTheme?[] { null, VideoTheme.Games }, video.themes);
        Game.Do("tap Science", "type VideoName Cats", "tap CREATE");
        Assert.Equal(VideoStatus.Editing, video.status);
        Assert.Equal(30, video.editingDuration);

        // A video still being edited has to come back as the one in progress after the reload.
        Game.Restart();
        video = Game.Videos.videoInProgress;
        Assert.Equal(VideoStatus.Editing, video.status);
        Game.Do("tap PLAY", "tap VIDEO");
        VideoPanel panel = CaptureVideoScreen.Instance.videoPanel;
        Assert.Equal(CaptureVideoScreen.Instance.videoPanelEditingTarget, panel.transform.parent);
        // With editingDuration 30, moving createdTime 15 seconds back gives 15 / 30 = 0.5
        // progress, checked to one decimal.
        video.createdTime = DateTime.Now.AddSeconds(-15);
        Game.Do("wait 0.1");
        Assert.Equal(0.5f, panel.progressImage.fillAmount, 1);
        // 32 seconds is past the 30 seconds of editing, so the next frame must finish the editing.
        video.createdTime = DateTime.Now.AddSeconds(-32);
        Game.Do("wait 0.1");
        Assert.Equal(VideoStatus.Await, video.status);

        // Copied before publishing so the trends can be compared afterwards: exactly one of them
        // must change at its index, and three distinct topics must remain.
        List<VideoTheme> trends = new List<VideoTheme>(VideoController.trendThemes);
        Game.Do("tap PUBLISH");
        Assert.Contains("sound: Publish", Game.Output.ToString());
        Assert.Equal("Cats", Game.Videos.videos[0].name);
        Assert.True(video.views > 0 && video.subscribers > 0);
        // The views are expected in PlayerPrefs right after publishing, with no quit or restart in
        // between.
        Assert.Equal(video.views, PlayerPrefs.GetInt("video_0_views"));

        Game.Do("tap BACK");
        Assert.Equal(UIController.Instance.channelButton, panel.transform.parent);
        Assert.True(CaptureVideoScreen.Instance.firstSelecter.gameObject.activeSelf);
        Assert.Equal(1, trends.Where((t, i) => t != VideoController.trendThemes[i]).Count());
        Assert.Equal(3, VideoController.trendThemes.Distinct().Count());
        Game.Do("wait 1.1");
        Assert.True(panel == null);
    }

    [Fact]
    public void AShockVideoMayBeBannedAndUnbanned()
    {
        Game.Start(true);
        Game.Do("tap PLAY");
        Player.Instance.GetAbility<ShockAbility>().level = 1;
        Video video = Game.MakeVideo("Shock", "Games");
        // Seeding the random generator fixes the outcome, so with this seed a Shock video at
        // ShockAbility level 1 is banned.
        UnityEngine.Random.InitState(1);
        Game.Do("tap PUBLISH");

        Assert.Equal(VideoStatus.Banned, video.status);
        Assert.Contains("sound: Ban", Game.Output.ToString());
        // A banned video adds nothing to TotalScores; once it is unbanned, its views count in
        // full.
        Assert.Equal(0, Game.Manager.TotalScores);
        Game.Do("tap UNBAN");
        Assert.Equal(VideoStatus.Published, video.status);
        Assert.Equal((int)VideoStatus.Published, PlayerPrefs.GetInt("video_0_status"));
        Assert.Equal(video.views, Game.Manager.TotalScores);
    }

    [Fact]
    public void TrendsAreShownWhenKnown()
    {
        Game.Start(true);
        Assert.Equal(3, VideoController.trendThemes.Distinct().Count());
        // Level 17 is set before Restart so that the new scene reads it and shows the trending
        // topics on the Video screen.
        Player.Instance.GetAbility<ThemeAbility>().level = 17;
        Game.Restart();
        Game.Do("tap PLAY", "tap VIDEO");

        VideoThemeSelecter[] shown = CaptureVideoScreen.Instance.trending;
        for (int i = 0; i < shown.Length; i++)
            Assert.Equal(VideoController.trendThemes[i].ToString(), shown[i].image.sprite.name);
    }

    [Fact]
    public void ViewsComeInWhilePlayingAndWhileAway()
    {
        Game.Start(true);
        for (int i = 0; i < 4; i++)
            Game.Videos.videos.Add(new Video(VideoTheme.Autos, VideoTheme.Sport, 30, 0) { status = VideoStatus.Published });
        Game.Videos.SaveVideos();
        // Four published videos and 61 seconds of play must bring the score to exactly 2.
        Game.Do("tap PLAY", "wait 61");
        Assert.Equal(2, Game.Manager.scores);

        Host.Quit();
        // Set after Host.Quit, so this is the value the restarted scene reads: a last opening ten
        // minutes ago, stored as DateTime.ToBinary text.
        PlayerPrefs.SetString("lastGameOpening", DateTime.Now.AddMinutes(-10).ToBinary().ToString());
        Game.Restart();
        Game.Do("tap PLAY");
        Assert.Equal("YOU'VE GOT 20 NEW VIEWS", Game.Videos.additionalViewsText.text);
        Game.Do("tap NEW VIEWS");
        // Tapping the button adds the 20 away views to the 2 already earned: 2 + 20 = 22.
        Assert.Equal(22, Game.Manager.scores);
        Assert.False(Game.Videos.additionalViewsButton.activeSelf);
    }

    [Fact]
    public void ChannelShowsItsNameTopTopicsAndVideoCount()
    {
        Game.Start(true);
        // Games appears in all three videos, Music in two and Science in one, which gives the
        // expected order Games, Music, Science.
        VideoTheme[][] topics = { new[] { VideoTheme.Music, VideoTheme.Games }, new[] { VideoTheme.Science, VideoTheme.Games }, new[] { VideoTheme.Games, VideoTheme.Music } };
        foreach (VideoTheme[] t in topics)
            Game.Videos.videos.Add(new Video(t[0], t[1], 30, 0) { status = VideoStatus.Published });
        Game.Do("tap PLAY", "tap CHANNEL", "type ChannelName Cats");

        ChannelInfoScreen info = UnityEngine.Object.FindObjectOfType<ChannelInfoScreen>();
        Assert.Equal(new VideoTheme?[] { VideoTheme.Games, VideoTheme.Music, VideoTheme.Science }, info.topThemesIcons.Select(i => i.theme));
        Assert.Equal("3", info.videosCountText.text);
        Game.Restart();
        // true includes inactive objects, because the channel screen is closed in the menu after
        // the reload.
        Assert.Equal("Cats", Game.Manager.GetComponentInChildren<ChannelInfoScreen>(true).channelNameTexts[0].text);
    }

    [Fact]
    public void TopVideosListByViewsEachTimeItOpens()
    {
        Game.Start(true);
        foreach (int views in new[] { 5, 20, 10 })
            Game.Videos.videos.Add(new Video(VideoTheme.Autos, VideoTheme.Sport, 30, 0) { status = VideoStatus.Published, views = views });
        // The channel screen is opened twice; the list must then hold exactly three panels, not
        // one set per opening.
        Game.Do("tap PLAY", "tap CHANNEL", "tap BACK", "tap CHANNEL");

        Transform list = UnityEngine.Object.FindObjectOfType<ChannelTopVideosScreen>().videoPanelsTarget;
        // Added with 5, 20 and 10 views, the videos must be listed as 20, 10, 5.
        Assert.Equal(new[] { 20, 10, 5 }, list.GetComponentsInChildren<VideoPanel>().Select(p => p.video.views));
        Game.Do("tap BACK");
        // Closing the screen must remove the panels, not just hide them, since inactive ones are
        // counted as well.
        Assert.Empty(list.GetComponentsInChildren<VideoPanel>(true));
    }

    [Fact]
    public void AbilitiesAndItemsAreBoughtAndAct()
    {
        Game.Start(true);
        Game.Manager.AddMoney(30);
        Game.Do("tap PLAY", "tap SKILLS", "tap BUY EDITING");
        Assert.Equal(28, Game.Manager.scores);
        // The EDITING purchase must bring editing down to 15 seconds and raise the shown price to
        // 20.
        Assert.Equal(15, Player.Instance.GetAbility<MakeVideoAbility>().EditingDuration());
        Assert.Equal("20", GameObject.Find("Price").GetComponent<Text>().text);

        // The money left after the first purchase is carried through the reload and pays for the
        // camera.
        Game.Restart();
        Game.Do("tap PLAY", "tap SHOP", "tap BUY CAMERA");
        Assert.Equal(1, Player.Instance.GetAbility<ItemAbility>().level);
        Assert.Equal(1, Game.Manager.Prestige);
        // Prestige 1 is shown as a third of the bar, checked to three decimals.
        Assert.Equal(1f / 3, UIController.Instance.prestigeBar.FillAmount, 3);
        Assert.Equal("Webcam", UnityEngine.Object.FindObjectOfType<ItemBar>().image.sprite.name);

        // The second camera purchase must fail: the level stays 1 and the no-money panel opens,
        // offering a reward of 15.
        Game.Do("tap BUY CAMERA");
        Assert.Equal(1, Player.Instance.GetAbility<ItemAbility>().level);
        Assert.True(Game.Manager.noMoneyPanel.activeSelf);
        Assert.Equal("+15", Game.Manager.noMoneyPanel.GetComponent<NoMoneyReward>().rewardText.text);
    }

    [Fact]
    public void LevelFlowWinsLosesAndReloads()
    {
        Game.Start(true);
        Game.Manager.ScoresOnCurrentLevel = 250;
        Game.Manager.Win();
        // 250 scores earn two stars; the second win with 100 shows one star, but levelStars0 must
        // keep the best result, 2.
        Assert.Equal(new[] { true, true, false }, Game.Manager.starsEnabled.Select(s => s.activeSelf));
        Game.Manager.ScoresOnCurrentLevel = 100;
        Game.Manager.Win();
        Assert.Equal(new[] { true, false, false }, Game.Manager.starsEnabled.Select(s => s.activeSelf));
        Assert.Equal(2, PlayerPrefs.GetInt("levelStars0"));

        // levelMax 3 lets NEXT move on to level 1, and NotSame shows that the scene was loaded
        // again.
        PlayerPrefs.SetInt("levelMax", 3);
        GameManager before = Game.Manager;
        Game.Do("tap NEXT");
        Assert.Equal(1, PlayerPrefs.GetInt("levelCurrent"));
        Assert.NotSame(before, Game.Manager);

        Game.Manager.Lose();
        Game.Do("tap RESURRECT");
        Assert.Equal(State.Game, Game.Manager.state);
        GameManager paused = Game.Manager;
        paused.ScoresOnCurrentLevel = 50;
        Game.Do("tap PAUSE");
        // Host.Command runs without a step, so the old manager can be checked before the next
        // frame replaces it: RESTART must already have reset its level scores to 0.
        Host.Command("tap RESTART");
        Assert.Equal(0, paused.ScoresOnCurrentLevel);
        Game.Do("wait 0.1", "tap PLAY", "tap PAUSE", "tap MENU");
        Assert.NotSame(paused, Game.Manager);
        Assert.Equal(State.Menu, Game.Manager.state);
    }

    [Fact]
    public void FeedbackCallsShowAndFade()
    {
        Game.Start(true);
        Game.Do("tap PLAY");
        GameManager gm = Game.Manager;
        UIController ui = UIController.Instance;

        gm.ShowInfo("HELLO");
        Assert.Equal("HELLO", gm.infoText.text);
        Host.Wait(3.5f);
        // After 3.5 seconds the info text must be partly faded, with its alpha between 0.3 and
        // 0.7.
        Assert.InRange(gm.infoText.color.a, 0.3f, 0.7f);
        ui.progressBarIcon.sprite = new Sprite("Subscribers");
        ui.ShowProgress(new Sprite("Views"), 0.5f, 1, false);
        Assert.Equal("Views", ui.progressBarIcon.sprite.name);
        ui.ShowProgressBar(null, 0.2f, 0.6f, 2, false);
        Host.Wait(1);
        // The bar goes from 0.2 to 0.6 over 2 seconds, so one second in it must read 0.2 + 0.4 *
        // 1/2 = 0.4.
        Assert.Equal(0.4f, ui.progressBar.FillAmount, 1);
        Host.Wait(2.1f);
        // 3.1 seconds in total have passed, more than the 2 seconds of the bar, so it must be
        // hidden by now.
        Assert.False(ui.progressBar.gameObject.activeSelf);
        ui.FadeTo(new Color(0, 0, 0, 1), 1);
        Host.Wait(1.1f);
        Assert.Equal(1, ui.fadeScreen.color.a);

        Button video = GameObject.Find("VIDEO").GetComponent<Button>();
        GameObject cooldown = new GameObject("Cooldown");
        // The cooldown object is placed under the VIDEO button, so its btnCd acts on that button:
        // SetTimer(2) must make it unusable for two seconds.
        cooldown.transform.parent = video.transform;
        cooldown.AddComponent<Image>();
        btnCd cd = cooldown.AddComponent<btnCd>();
        Game.Do("wait 0.1");
        cd.SetTimer(2);
        Game.Do("wait 0.1");
        Assert.False(video.interactable);
        Game.Do("wait 2");
        Assert.True(video.interactable);

        Game.Do("tap VIDEO", "point Autos");
        Assert.Equal("Autos", Game.Videos.themeLabelContainer.GetComponentInChildren<Text>().text);
        Game.Do("leave Autos");
        // Leaving the topic must remove the label, not just empty its text.
        Assert.Null(Game.Videos.themeLabelContainer.GetComponentInChildren<Text>());

        gm.SoundPlay("Click");
        gm.OpenGameURL("https://example.org/");
        Assert.Contains("sound: Click", Game.Output.ToString());
        Assert.Contains("open https://example.org/", Game.Output.ToString());
        gm.Reward(7);
        Assert.Equal("7", ui.moneyCounters[0].text);
    }
}
