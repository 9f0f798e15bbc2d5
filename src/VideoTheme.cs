/// <summary>
/// Twelve themes; Shock has its own trending and ban rules.
/// </summary>
public enum VideoTheme
{
	Science,
	Fears,
	Relations,
	Games,
	Movies,
	Music,
	Animals,
	Autos,
	Sport,
	Beauty,
	Business,
	Shock
}
