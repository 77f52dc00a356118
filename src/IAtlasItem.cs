/// <summary>
/// Exposes an object's entity type and atlas data to atlas lookups.
/// </summary>
public interface IAtlasItem
{
	ETYPE GetEntityType();
	AtlasItemData GetAtlasItemData();
}
