using UnityEngine;
using LANRIDOR;

public class MissionManager : MonoBehaviour
{
    private static MissionManager instance;

    public static MissionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MissionManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Puts the level's progress back to its start.
    /// </summary>
    public void Restart()
    {
        GameManager.Instance.ScoresOnCurrentLevel = 0;
    }
}
