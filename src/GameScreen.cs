using UnityEngine;

/// <summary>
/// A screen that GameManager initializes at start, even while it is hidden.
/// </summary>
public abstract class GameScreen : MonoBehaviour
{
    protected bool initialized;

    public abstract void Initialize();
}
