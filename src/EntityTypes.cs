using System.Collections.Generic;

/// <summary>
/// Type tree of ETYPE, mirroring the entity classes: ALIVE, EDIBLE_ITEM_SPAWNER and EXPLOSION under
/// BASE, MICROWAVE and EDIBLE_ITEM under ALIVE.
/// </summary>
public class EntityTypes
{
	private static Dictionary<ETYPE, ETYPE> m_parentDict = new Dictionary<ETYPE, ETYPE>();

	public static void initTypeHierarchy()
	{
		m_parentDict.Clear();

		m_parentDict[ETYPE.ALIVE] = ETYPE.BASE;
		m_parentDict[ETYPE.EDIBLE_ITEM_SPAWNER] = ETYPE.BASE;
		m_parentDict[ETYPE.EXPLOSION] = ETYPE.BASE;

		m_parentDict[ETYPE.MICROWAVE] = ETYPE.ALIVE;
		m_parentDict[ETYPE.EDIBLE_ITEM] = ETYPE.ALIVE;
	}

	/// <summary>
	/// True when parent is an ancestor of child, not the type itself.
	/// </summary>
	public static bool isParentOf(ETYPE parent, ETYPE child)
	{
		ETYPE type = child;
		while (m_parentDict.TryGetValue(type, out type))
		{
			if (type == parent)
			{
				return true;
			}
		}
		return false;
	}

	public static bool isChildOf(ETYPE child, ETYPE parent)
	{
		return isParentOf(parent, child);
	}

	public static bool isEqualOrParentOf(ETYPE parent, ETYPE child)
	{
		return parent == child || isParentOf(parent, child);
	}

	public static bool isEqualOrChildOf(ETYPE child, ETYPE parent)
	{
		return child == parent || isParentOf(parent, child);
	}
}
