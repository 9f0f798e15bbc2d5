using UnityEngine;

public class Ability : MonoBehaviour
{
    /// <summary>
    /// Kept in PlayerPrefs under the ability's own key, so it survives a restart.
    /// </summary>
    public int level
    {
        get { return PlayerPrefs.GetInt(Key + "_level"); }
        set { PlayerPrefs.SetInt(Key + "_level", value); }
    }

    protected virtual string Key
    {
        get { return GetType().Name; }
    }
}
