// Stand-in for the game's ad SDK: there are no ads here. The load listener is answered at once
// with false, and Show only logs the placement it was asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GBNHZinit
{
    static readonly List<Action<bool>> listeners = new List<Action<bool>>();

    public static void AddOnLoadListener(Action<bool> listener)
    {
        listeners.Add(listener);
        listener(false);
    }

    public static void RemoveOnLoadListener(Action<bool> listener)
    {
        listeners.Remove(listener);
    }
}

public class GBNHZshow
{
    public static readonly GBNHZshow Instance = new GBNHZshow();

    public void Show(string placement)
    {
        Debug.Log("ad " + placement + ": none shown");
    }
}
