/*
 * Freezes scaled time on enable and shows one panel at a time from a fixed list. NextPanel
 * advances the index, and stepping past the last panel resets it to zero and asks the GameManager
 * to exit the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using LANRIDOR;

public class Tutorial : MonoBehaviour
{
    public GameObject[] panels;
    public List<string> typesWhiteList;

    GameManager.GameState stateOnEnabling;
    float timeScaleOnEnabling;
    int currentPanel;

    void OnEnable()
    {
        stateOnEnabling = GameManager.GameState.Game;
        // The time scale is read before it is zeroed, so this holds the value that was in effect
        // before the tutorial opened.
        timeScaleOnEnabling = Time.timeScale;
        Time.timeScale = 0;
        currentPanel = 0;
        UpdatePanels();
    }

    void UpdatePanels()
    {
        foreach (var item in panels)
            item.SetActive(false);
        // Needs at least one panel; NextPanel keeps currentPanel within the array bounds.
        panels[currentPanel].SetActive(true);
    }

    public void NextPanel()
    {
        currentPanel++;
        if(currentPanel>=panels.Length)
        {
            currentPanel = 0;
            GameManager.Instance.ExitTutorial();
        }
        UpdatePanels();
    }

}
