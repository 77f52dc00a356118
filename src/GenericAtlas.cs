using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of atlas items, looked up by entity type (sub-types included) or by name. Items keep
/// their registration order.
/// </summary>
public class GenericAtlas : MonoBehaviour
{
	private List<IAtlasItem> m_itemsList = new List<IAtlasItem>();

	/// <summary>
	/// Registering an item twice keeps it once.
	/// </summary>
	public void Register(IAtlasItem item)
	{
		if (m_itemsList.Contains(item))
		{
			return;
		}

		item.GetAtlasItemData().name = ((Component)item).gameObject.name;
		m_itemsList.Add(item);
	}

	public void Unregister(IAtlasItem item)
	{
		m_itemsList.Remove(item);
	}

	/// <summary>
	/// Appends every item whose type is type or under it, so BASE gives every entity.
	/// </summary>
	public void GetByETYPE(ETYPE type, ref List<IAtlasItem> list)
	{
		foreach (IAtlasItem item in m_itemsList)
		{
			if (EntityTypes.isEqualOrChildOf(item.GetEntityType(), type))
			{
				list.Add(item);
			}
		}
	}

	public IAtlasItem GetByName(string name)
	{
		foreach (IAtlasItem item in m_itemsList)
		{
			if (item.GetAtlasItemData().name == name)
			{
				return item;
			}
		}
		return null;
	}
}
