/// <summary>
/// Team constants: the monster id an ally's leader shows as when the ally is selected.
/// </summary>
public class TeamDefinition
{
	public const string AllyMonsterGenericID = "AllyGenericMonster";
}
