/// <summary>
/// A stat ability with no members; its level key is its class name.
/// </summary>
public class CharismaAbility : StatAbility
{
}
