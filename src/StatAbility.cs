/// <summary>
/// Base of the stat abilities; it adds nothing to Ability.
/// </summary>
public class StatAbility : Ability
{
}
