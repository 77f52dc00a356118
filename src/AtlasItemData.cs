/// <summary>
/// What an atlas keeps for an item: the name it is registered under (its GameObject's name).
/// </summary>
public class AtlasItemData
{
	public string name = string.Empty;
}
