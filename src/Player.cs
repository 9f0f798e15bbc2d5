/*
 * Holds the player's abilities and items and looks them up by type. GetAbility returns the first
 * match in array order, or null; GetAbilities gathers every match. Instance finds the Player once
 * and then caches it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    private static Player instance;

    public Ability[] abilities;
    public List<ItemAbility> items;

    public static Player Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Player>();
            }

            return instance;
        }
    }

    public T GetAbility<T>() where T : Ability
    {
        foreach (var ability in abilities)
        {
            if (ability is T)
                return (T)ability;
        }
        return null;
    }

    public List<T> GetAbilities<T>() where T : Ability
    {
        List<T> found = new List<T>();
        foreach (var ability in abilities)
        {
            if (ability is T)
                found.Add((T)ability);
        }
        return found;
    }
}
