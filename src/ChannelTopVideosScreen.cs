/*
 * Lists every video as a panel ordered by views, highest first, rebuilding the panels on each
 * enable and destroying them on disable. Initialize must create the panel list before the first
 * enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChannelTopVideosScreen : GameScreen
{
    public Transform videoPanelsTarget;
    private List<Video> videos;
    private List<VideoPanel> panels;

    public override void Initialize()
    {
        if (!initialized)
        {
            panels = new List<VideoPanel>();
            initialized = true;
        }
    }

    private void OnEnable()
    {
        // The list is copied so that sorting does not reorder the controller's own list.
        videos = new List<Video>(VideoController.Instance.videos);
        videos.Sort((x, y) => (x.views == y.views) ? 0 : ((x.views > y.views) ? -1 : 1));
        for(int i = 0;i < videos.Count; i++)
        {
            // Each panel is kept so OnDisable can destroy it.
            panels.Add(VideoController.Instance.PushVideoPanel(videos[i],videoPanelsTarget));
        }
    }

    void OnDisable()
    {
        // i stays at 0, so each pass removes the first panel until none remain.
        for(int i = 0; i < panels.Count;)
        {
            Destroy(panels[i].gameObject);
            panels.RemoveAt(i);
        }
    }

    void UpdateScreen()
    {

    }
}
