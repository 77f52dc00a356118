/*
 * Each frame, sorts every BASE atlas entity by descending y, then descending x, then descending
 * name. Active entities get consecutive sorting offsets from 0 in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;

public class SortingOrderOffsetManager : MonoBehaviour
{
	void Update ()
	{
		List<IAtlasItem> entitiesList = new List<IAtlasItem> ();

		WorldAtlas.Instance.GetByETYPE (ETYPE.BASE, ref entitiesList);

		entitiesList.Sort (delegate(IAtlasItem ai1, IAtlasItem ai2) 
		{
			Entity e1 = (Entity)ai1;
			Entity e2 = (Entity)ai2;
			// An item whose cast gives null compares as equal to any other.
			if (e1 == null || e2 == null)
			{
				return 0;
			}

			if(e2.transform.position.y != e1.transform.position.y)
				return e2.transform.position.y.CompareTo(e1.transform.position.y);
			else if (e2.transform.position.x != e1.transform.position.x)
				return e2.transform.position.x.CompareTo(e1.transform.position.x);
			return e2.gameObject.name.CompareTo(e1.gameObject.name);
		});

		int offsetCount = 0;

		foreach (Entity entity in entitiesList)
		{
			// Skipped entities keep their previous offset and do not use up a number.
			if (!entity.ignoreSortingOrderOffset && entity.isActiveAndEnabled)
			{
				entity.sortingOrderOffset = offsetCount;
				offsetCount++;
			}
		}
	}
}
