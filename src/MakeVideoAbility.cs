public class MakeVideoAbility : StatAbility
{
    public float duration = 30;

    /// <summary>
    /// Seconds a video is edited: duration at level 0, half of it at level 1, a third at level 2.
    /// </summary>
    public float EditingDuration()
    {
        return duration / (1 + level);
    }
}
