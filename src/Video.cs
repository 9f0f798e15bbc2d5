/*
 * Keeps one video's two theme slots, status, name, results and editing timing in a serializable
 * form. StartEdit stamps the start time and takes the editing length from the player's ability,
 * then saves every video through the controller. Publish, which needs both theme slots filled,
 * turns random rolls, total subscribers, trending themes, ability levels and prestige into view
 * and subscriber counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LANRIDOR;

[Serializable]
public class Video 
{
	public List<VideoTheme?> themes;
	public VideoStatus status;

	public string name = "VIDEO NAME";

	public int views;
	public int subscribers;

	public DateTime createdTime;
	public float editingDuration;

	/// <summary>
	/// Fills both slots with null so that indexes 0 and 1 exist before any theme is chosen.
	/// </summary>
	public Video()
	{
		themes = new List<VideoTheme?>(2);
		for (int i = 0; i < themes.Capacity; i++) {
			themes.Add(null);
		}
	}

	public Video(VideoTheme theme1, VideoTheme theme2, float _editingDuration, int viewsCount)
	{
		themes = new List<VideoTheme?>(2);

		themes.Add(theme1);
		themes.Add(theme2);

		createdTime = DateTime.Now;
		editingDuration = _editingDuration;
		views = viewsCount;
	}

	public void StartEdit()
	{
		createdTime = DateTime.Now;
		editingDuration = Player.Instance.GetAbility<MakeVideoAbility>().EditingDuration();

		VideoController.Instance.SaveVideos();
	}

	public void Publish()
	{
		// Random.Range with ints excludes the maximum, so the roll is 2 to 5. For example, with 60
		// total subs the base is 2 to 5 plus 10.
		var baseViews = UnityEngine.Random.Range(2, 6) + Mathf.Floor(GameManager.Instance.TotalSubs / 6f);
		// Shock counts 5 and each trending theme counts 1, so two trending themes give a
		// multiplier of 1.4.
		var themeTrending = ThemeTrending(themes[0].Value) + ThemeTrending (themes [1].Value);
		var themesMultiplier = 1f + 0.2f * themeTrending;
		var charismaMultiplier = 1f + 0.025f * Player.Instance.GetAbility<CharismaAbility>().level;
		var themeAbilityMultiplier = 1f + 0.05f * (ThemeTrendingAbility(themes[0].Value) + ThemeTrendingAbility(themes[1].Value));
		var prestigeMultiplier = 1f + 0.02f * GameManager.Instance.Prestige;
		this.views = (int)(baseViews * themesMultiplier * charismaMultiplier * themeAbilityMultiplier * prestigeMultiplier * CalculateThemePercentage() + UnityEngine.Random.Range (1f, 4f));
		// Integer division comes first: 100 views give 5, plus 1 or 2, and that is then scaled by
		// 5% per advertisement level.
		this.subscribers = (int)(((this.views / 20) + UnityEngine.Random.Range(1, 3)) * (1f + 0.05f * Player.Instance.GetAbility<AdvertismentAbility>().level));
	}

	float ThemeTrending(VideoTheme theme)
	{
		return (theme == VideoTheme.Shock) ? 5 : ((VideoController.trendThemes.Contains(theme)) ? 1 : 0);
	}

	float ThemeTrendingAbility(VideoTheme theme)
	{
		if (theme == VideoTheme.Shock) 
		{
			return Player.Instance.GetAbility<ShockAbility> ().level;
		} 
		else 
		{
			Debug.Log(theme);
			var themeAbilities = Player.Instance.GetAbilities<ThemeKnowledgeAbility> ();
			var themeAbility = themeAbilities.Find (o => o.theme == theme);
			return themeAbility.level;
		}
	}

	float CalculateThemePercentage()
	{
		return 0.9f;
	}
}
