/*
 * Drives the shared UI through a lazily found singleton. Money and subscriber counters copy
 * GameManager totals, and the prestige bar shows current prestige against the maximum summed from
 * the player's item groups. Video panels fly toward the channel button and are then destroyed. One
 * progress bar and one fade screen are animated by coroutines whose handles are kept, so each new
 * request stops the one still running. Most timing uses realtimeSinceStartup, so these animations
 * keep running while Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StatUpgrade
{
    public StatAbility ability;
    public Bar bar;
}

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Cached on first access to Instance.
    /// </summary>
    private static UIController instance;

    public Text[] moneyCounters;
    public Text[] subsCounters;

    public StatUpgrade[] statsUpgrades;

    public Image fadeScreen;
    public Image damageFader;

    public StatBar progressBar;
    public Image progressBarIcon;

    public StatBar prestigeBar;
    public int previousPrestige;

    public Transform channelButton;

    /// <summary>
    /// Each starter stops the stored coroutine before replacing the handle, so at most one fade and
    /// one progress animation run at a time.
    /// </summary>
    Coroutine fadeCoroutine;
    Coroutine progressBarCoroutine;

    public static UIController Instance
    {
        get
        {
            if (instance == null)
            {
                // The scene is searched only while the cache is null. If no UIController exists,
                // null is returned and the next access searches again.
                instance = FindObjectOfType<UIController>();
            }

            return instance;
        }
    }

    public void UpdateMoney()
    {
        string strMoney = LANRIDOR.GameManager.Instance.TotalScores.ToString();
        foreach (var item in moneyCounters)
            item.text = strMoney;
        // Refreshing subscribers here keeps both counter sets current after a money change.
        UpdateSubs();
    }

    public void UpdateSubs()
    {
        string strSubs = LANRIDOR.GameManager.Instance.TotalSubs.ToString();
        foreach (var item in subsCounters)
            item.text = strSubs;
    }

    /// <summary>
    /// Sets the bar to current prestige over the maximum and returns the gain since the last call.
    /// Example: three groups of 5 levels with one emptyAtZeroLevel gives 14, and prestige 7 fills
    /// 0.5; if previousPrestige was 5, the method returns 2.
    /// </summary>
    public int UpdatePrestige()
    {
        float totalPrestige = 0;
        foreach (var item in Player.Instance.items)
        {
            // Each item group adds its level count, minus one when level zero is empty, giving the
            // maximum reachable prestige.
            totalPrestige += item.items.Length;
            if (item.emptyAtZeroLevel)
                totalPrestige -= 1;
        }
        int currentPrestige = LANRIDOR.GameManager.Instance.Prestige;
        float prestigePercent = currentPrestige / totalPrestige;
        prestigeBar.FillAmount = prestigePercent;

        int prestigeDif = currentPrestige - previousPrestige;
        // Storing the current value makes the next call report only new gains. The first call
        // measures from the serialized previousPrestige.
        previousPrestige = currentPrestige;

        return prestigeDif;

    }

    public void MoveVideoPanelToChannel(VideoPanel panel)
    {
        StartCoroutine(MovePanel(panel));
    }

    IEnumerator MovePanel(VideoPanel panel)
    {
        // Assigning parent directly keeps the world position, so the panel starts moving from
        // where it already was.
        panel.transform.parent = channelButton;
        float t = Time.realtimeSinceStartup;
        // The loop runs for at most one real-time second and ends early if the game leaves the
        // Game state; the panel is destroyed in both cases.
        while (t + 1 > Time.realtimeSinceStartup && LANRIDOR.GameManager.Instance.state == LANRIDOR.GameManager.GameState.Game)
        {
            // Lerp by unscaledDeltaTime*8 is an exponential ease, not a fixed-duration tween; the panel
            // may not reach the target before it is destroyed.
            panel.transform.position = Vector3.Lerp(panel.transform.position, channelButton.position+Vector3.down*50, Time.unscaledDeltaTime*8);
            panel.transform.localScale = Vector3.Lerp(panel.transform.localScale, Vector3.zero, Time.unscaledDeltaTime*6);
            yield return 0;
        }

        Destroy(panel.gameObject);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void ShowProgress(Sprite sprite, float targetValue, float duration, bool ignoreTimeScale)
    {
        if (progressBarCoroutine != null)
        {
            StopCoroutine(progressBarCoroutine);
        }

        // Only the upper bound is clamped; negative targets pass through unchanged.
        if (targetValue > 1)
        {
            targetValue = 1;
        }

        progressBarIcon.sprite = sprite;
        // Unlike ShowProgressBar, this sets the fill at once, then hides the bar after the
        // duration.
        progressBarCoroutine = StartCoroutine(ProgressCoroutine(targetValue, duration, ignoreTimeScale));
    }

    /// <summary>
    /// Stopping the running animation keeps it from overwriting the new fill. The bar's visibility
    /// is left as it is.
    /// </summary>
    public void ResetProgressBar(Sprite sprite, float value)
    {
        if (progressBarCoroutine != null)
        {
            StopCoroutine(progressBarCoroutine);
        }

        progressBarIcon.sprite = sprite;
        progressBar.FillRaw(value);
    }

    public void ShowProgressBar(Sprite sprite, float startValue, float targetValue, float duration, bool ignoreTimeScale)
    {
        if (progressBarCoroutine != null)
        {
            StopCoroutine(progressBarCoroutine);
        }

        progressBar.FillRaw(startValue);
        progressBarIcon.sprite = sprite;

        if (targetValue > 1)
        {
            targetValue = 1;
        }

        progressBarCoroutine = StartCoroutine(ProgressBarCoroutine(startValue, targetValue, duration, ignoreTimeScale));
    }

    IEnumerator ProgressCoroutine(float targetValue, float duration, bool ignoreTimeScale)
    {
        // t is read only by the real-time branch. The scaled branch relies on WaitForSeconds,
        // which stalls while timeScale is zero.
        float t = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        progressBar.gameObject.SetActive(true);
        progressBar.FillAmount = targetValue;

        if (ignoreTimeScale)
        {
            while (t + duration > Time.realtimeSinceStartup)
            {
                yield return 0;
            }
        }
        else
        {
            yield return new WaitForSeconds(duration);
        }

        progressBar.gameObject.SetActive(false);
    }

    IEnumerator ProgressBarCoroutine(float startValue, float targetValue, float duration, bool ignoreTimeScale)
    {
        float t = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;

        progressBar.gameObject.SetActive(true);

        // The fill moves linearly. Example: start 0.2, target 0.8, duration 2; one second in,
        // timeProgress is 0.5 and the fill is 0.5. With a duration of zero the body never runs, so
        // no division by zero happens.
        while (t + duration > (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time))
        {
            float currentTime = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
            float timeProgress = (currentTime - t) / duration;
            float progress = startValue + (targetValue - startValue) * timeProgress;

            progressBar.FillAmount = progress;

            yield return 0;
        }

        // The bar stays visible for one extra second after the fill animation before it is hidden.
        while (t + duration + 1.0f > (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time))
        {
            yield return 0;
        }

        progressBar.gameObject.SetActive(false);
    }

    public void FadeTo(Color color, float duration)
    {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(FadeCoroutine(color, duration));
    }

    IEnumerator FadeCoroutine(Color color, float duration)
    {
        // The fade starts from the current color, so a fade that interrupts another one continues
        // from wherever it stopped.
        Color originColor = fadeScreen.color;

        float t = Time.realtimeSinceStartup;
        while (t + duration > Time.realtimeSinceStartup)
        {
            float progress = (Time.realtimeSinceStartup - t) / duration;
            fadeScreen.color = Color.Lerp(originColor, color, progress);

            yield return null;
        }

        // Sets the exact target color, because the last loop frame stops short of progress 1; with
        // a duration of zero this is the only assignment.
        fadeScreen.color = color;
    }
}
