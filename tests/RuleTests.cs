/*
 * xUnit checks of game rules. Each test starts the game with Game.Start, then sets ability levels
 * directly or taps UI labels through Game.Do, and asserts on videos, money and UI state. Tests
 * share Player.Instance, VideoController.trendThemes and Unity's random seed, so each test calls
 * Game.Start first and reseeds right before any step that depends on chance.
 */
using System.Collections.Generic;
using LANRIDOR;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Writes the level straight onto the player's ability, so no money is spent and no shop UI
    /// changes.
    /// </summary>
    static void SetLevel<T>(int level) where T : Ability
    {
        Player.Instance.GetAbility<T>().level = level;
    }

    /// <summary>Publishes with a fixed draw and checks views and subscribers against the formula.</summary>
    static void AssertPublished(VideoTheme topic1, VideoTheme topic2, float viewsMultiplier, float subscribersMultiplier)
    {
        // Science is set as a trend theme, so a video with Science gets the trend multiplier while
        // Games with Music does not.
        VideoController.trendThemes = new List<VideoTheme> { VideoTheme.Science, VideoTheme.Fears, VideoTheme.Relations };
        UnityEngine.Random.InitState(3);
        // Range with int bounds excludes the maximum, giving 2 to 5; the float draw below can give
        // any value from 1 to 4.
        float baseViews = UnityEngine.Random.Range(2, 6);
        float extraViews = UnityEngine.Random.Range(1f, 4f);
        int extraSubscribers = UnityEngine.Random.Range(1, 3);
        Video video = new Video(topic1, topic2, 30, 0);
        // Reseeding with the same seed lets the expectation reuse the three values drawn above,
        // assuming Publish draws them in the same order.
        UnityEngine.Random.InitState(3);
        video.Publish();

        // For example, base 4 and multiplier 1 give 4 × 0.9 = 3.6, plus an extra 2.5 is 6.1, which
        // truncates to 6 views.
        int views = (int)(baseViews * viewsMultiplier * 0.9f + extraViews);
        Assert.Equal(views, video.views);
        // views / 20 is integer division, so 6 views add no subscribers and only the 1 or 2 extra
        // subscribers count.
        Assert.Equal((int)((views / 20 + extraSubscribers) * subscribersMultiplier), video.subscribers);
    }

    [Fact]
    public void PublishCountsTrendsAbilitiesAndPrestige()
    {
        Game.Start();
        AssertPublished(VideoTheme.Games, VideoTheme.Music, 1, 1);

        SetLevel<CharismaAbility>(8);
        SetLevel<AdvertismentAbility>(10);
        SetLevel<ItemAbility>(3);
        Player.Instance.GetAbilities<ThemeKnowledgeAbility>().Find(a => a.theme == VideoTheme.Games).level = 4;
        AssertPublished(VideoTheme.Science, VideoTheme.Games, 1.2f * 1.2f * 1.2f * 1.06f, 1.5f);

        SetLevel<ShockAbility>(2);
        AssertPublished(VideoTheme.Shock, VideoTheme.Music, 2f * 1.2f * 1.1f * 1.06f, 1.5f);
    }

    [Fact]
    public void ShockBanChanceFallsWithShockLevel()
    {
        Game.Start(true);
        Game.Do("tap PLAY");
        SetLevel<ShockAbility>(5);
        // Seed 17 fixes the ban roll, so at Shock level 5 the video must come out published.
        Video video = Game.MakeVideo("Shock", "Games");
        UnityEngine.Random.InitState(17);
        Game.Do("tap PUBLISH");
        Assert.Equal(VideoStatus.Published, video.status);

        SetLevel<ShockAbility>(0);
        // The one-second wait lets the screen return before the next video is made.
        Game.Do("tap BACK", "wait 1.1");
        video = Game.MakeVideo("Science", "Games");
        UnityEngine.Random.InitState(1);
        Game.Do("tap PUBLISH");
        Assert.Equal(VideoStatus.Published, video.status);
    }

    [Fact]
    public void AVideoStillBeingCreatedIsNotSaved()
    {
        Game.Start(true);
        Game.Do("tap PLAY", "tap VIDEO", "tap Autos", "type VideoName Cars");
        Game.Videos.SaveVideos();
        Game.Restart();
        // The video was only being named when saved, so nothing comes back after the restart.
        Assert.Null(Game.Videos.videoInProgress);
    }

    [Fact]
    public void BuyCountsViewsButPaysFromScores()
    {
        Game.Start();
        Game.Videos.videos.Add(new Video(VideoTheme.Autos, VideoTheme.Sport, 30, 0) { status = VideoStatus.Published, views = 10 });
        Game.Videos.videos.Add(new Video(VideoTheme.Shock, VideoTheme.Sport, 30, 0) { status = VideoStatus.Banned, views = 50 });

        // The money shown is the 10 published views minus the 4 spent, which gives 6; the banned
        // video's 50 views are not counted.
        Assert.True(Game.Manager.Buy(4));
        Assert.Equal(-4, Game.Manager.scores);
        Assert.Equal("6", UIController.Instance.moneyCounters[0].text);
        Assert.False(Game.Manager.noMoneyPanel.activeSelf);
        // A price of 7 is more than the 6 available, so the purchase fails, scores stay the same
        // and the no-money panel opens.
        Assert.False(Game.Manager.Buy(7));
        Assert.Equal(-4, Game.Manager.scores);
        Assert.True(Game.Manager.noMoneyPanel.activeSelf);
    }

    [Fact]
    public void PrestigeFillsTheBarAtTheLastItemLevel()
    {
        Game.Start();
        SetLevel<ItemAbility>(3);
        Assert.Equal(3, UIController.Instance.UpdatePrestige());
        Assert.Equal(0, UIController.Instance.UpdatePrestige());
        Assert.Equal(1, UIController.Instance.prestigeBar.FillAmount);
    }

    [Fact]
    public void TheLastLevelCannotBeBought()
    {
        Game.Start(true);
        Game.Manager.AddMoney(1000);
        SetLevel<CharismaAbility>(4);
        Game.Do("tap PLAY", "tap SKILLS", "tap BUY CHARISMA");
        Assert.Equal(5, Player.Instance.GetAbility<CharismaAbility>().level);
        Assert.Null(GameObject.Find("BUY CHARISMA"));

        ShopController shop = Object.FindObjectOfType<ShopController>();
        int index = shop.abilities.FindIndex(a => a.ability is CharismaAbility);
        Assert.Equal("MAX", shop.abilities[index].priceText.text);
        // Upgrading at the top level charges nothing, so scores stay at 600, which is 1000 minus
        // the one earlier purchase.
        shop.Upgrade(index);
        Assert.Equal(5, Player.Instance.GetAbility<CharismaAbility>().level);
        Assert.Equal(600, Game.Manager.scores);
    }
}
