/*
 * Shared declarations: an enum of app build variants, an enum of task kinds ending in None, and a
 * struct pairing an Animator with a parameter name and bool, int and float values.
 */
using UnityEngine;

public enum AppType
{
    GooglePlay_iOsFree,
    Amazon_iOsFull
}

public enum TaskType
{
    Eat,
    KillPeacefulAnimal,
    KillPredator,
    KillBoss,
    FindFemale,
    MoveFemaleToHome,
    MakeAChild,
    GrowAChild,
    GetChildToAGroup,
    SaveHuman,

    None
}

struct AnimToSet
{
    public Animator animator;
    public string name;
    public bool boolValue;
    public int intValue;
    public float floatValue;
}
