/// <summary>
/// Knowledge of one topic; each topic keeps its own level.
/// </summary>
public class ThemeKnowledgeAbility : StatAbility
{
    public VideoTheme theme;

    protected override string Key
    {
        get { return base.Key + "_" + theme; }
    }
}
