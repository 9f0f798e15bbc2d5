/*
 * A tappable UI tile for one optional theme that edits the theme slots of the video in progress.
 * Initialize shows the theme's sprite, or the empty or unknown sprite when there is no theme. Tap
 * acts only while the video is in Creating. It clears the theme's slot if the theme is already
 * chosen and reactivates a matching sibling tile. Otherwise it fills the first empty slot and
 * hides itself. ShowLabel creates one label that follows the pointer until it is removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoThemeSelecter : MonoBehaviour
{
    public bool trending;
    public bool tapable;
    /// <summary>
    /// Null means no theme. A trending tile without a theme shows the unknown sprite instead of the
    /// empty one.
    /// </summary>
    public VideoTheme? theme;

    [ColorBackground(ColorBackground.ColorType.GUI)]
    public Image image;

    [ColorBackground(ColorBackground.ColorType.GUI)]
    public Outline outline;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public bool selected;

    public GameObject label;
    public Text textLabel;

    public void Initialize()
    {
        if (theme != null)
        {
            // Needs a container for this theme; without one, Find returns null and reading sprite
            // throws.
            image.sprite = VideoController.Instance.themes.Find(o => o.theme == theme).sprite;
            if (textLabel != null)
            {
                textLabel.text = theme.ToString();
            }
        }
        else if (!trending)
        {
            image.sprite = VideoController.Instance.emptyThemeSprite;
        }
        else
        {
            image.sprite = VideoController.Instance.unknownThemeSprite;
        }
    }

    public void Tap()
    {
        if (tapable)
        {
            Video video = VideoController.Instance.videoInProgress;

            if (video.status != VideoStatus.Creating)
            {
                return;
            }

            if (video.themes.Contains(theme))
            {
                // A null theme matches an empty slot in Contains, but FindIndex needs both values
                // non-null, so a tile with no theme does nothing here.
                int foundIndex = video.themes.FindIndex(o => o != null && theme != null && o.Value == theme.Value);
                if (foundIndex >= 0)
                {
                    Unselect(foundIndex);
                }
            }
            else
            {
                // When every slot is filled, the tap is ignored.
                for (int i = 0; i < video.themes.Count; i++)
                {
                    if (video.themes[i] == null)
                    {
                        Select(i);
                        break;
                    }
                }
            }
        }
    }

    void Select(int index)
    {
        Video video = VideoController.Instance.videoInProgress;
        selected = true;
        video.themes[index] = theme;
        // The tile hides itself after selection; Unselect later reactivates a tile with the same
        // theme.
        gameObject.SetActive(false);
    }

    void Unselect(int index)
    {
        Video video = VideoController.Instance.videoInProgress;
        selected = false;
        video.themes[index] = null;
        Transform parent = FindObjectOfType<CaptureVideoScreen>().firstSelecter.transform.parent;
        // Inactive children are included, which is what lets the hidden tile be found and shown
        // again.
        VideoThemeSelecter[] selecters = parent.GetComponentsInChildren<VideoThemeSelecter>(true);
        for (int i = 0; i < selecters.Length; i++)
        {
            if (selecters[i].theme == theme)
            {
                selecters[i].gameObject.SetActive(true);
                break;
            }
        }
    }

    void Update()
    {
        if (label != null)
        {
            // The label follows the pointer each frame while it exists.
            label.transform.position = Input.mousePosition;
        }
    }

    public void ShowLabel(bool show)
    {
        if (show)
        {
            // Only one label is created per tile.
            if (label == null && theme != null)
            {
                label = GameObject.Instantiate(VideoController.Instance.themeLabel, VideoController.Instance.themeLabelContainer);
                Text text = label.GetComponentInChildren<Text>(true);
                text.text = theme.ToString();
            }
        }
        else
        {
            if (label != null)
            {
                // Once the label is destroyed, Unity's overloaded equality treats it as null, so
                // Update stops moving it and a later call can create a new one.
                Destroy(label);
            }
        }
    }
}
