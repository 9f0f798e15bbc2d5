using System;
using System.IO;
using LANRIDOR;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's scene on the stand-in, stepped by tenths of a second and played by the console
/// player's commands. PlayerPrefs start empty and live in a file of the tests' own.
/// </summary>
static class Game
{
    public static StringWriter Output;

    static Game()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "tycoon-tests", "prefs"));
        GameScene.Register();
        Host.frameLength = 0.1f;
    }

    public static GameManager Manager { get { return GameManager.Instance; } }
    public static VideoController Videos { get { return VideoController.Instance; } }

    public static void Start(bool tutorialShown = false)
    {
        PlayerPrefs.DeleteAll();
        if (tutorialShown)
            PlayerPrefs.SetInt("tutorialShown", 1);
        Restart();
    }

    /// <summary>Ends the scene and loads it again, as a new start of the game.</summary>
    public static void Restart()
    {
        Output = new StringWriter();
        Console.SetOut(Output);
        Host.quit = false;
        Host.Load("Game");
        Host.Step(0.1f);
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Command(command);
            Host.Step(0.1f);
        }
    }

    /// <summary>Picks two topics on the Video screen, creates the video and lets its editing end.</summary>
    public static Video MakeVideo(string topic1, string topic2)
    {
        Do("tap VIDEO", "tap " + topic1, "tap " + topic2, "tap CREATE");
        Video video = Videos.videoInProgress;
        video.createdTime = DateTime.Now.AddSeconds(-video.editingDuration - 2);
        Do("wait 0.2");
        return video;
    }
}
