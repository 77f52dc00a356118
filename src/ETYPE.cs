/*
 * Lists entity kinds; NB_ETYPE comes last, so it equals the count before it.
 */
using UnityEngine;

public enum ETYPE
{
	UNDEFINED = -1,

	BASE = 0,
	ALIVE,
	MICROWAVE,
	EDIBLE_ITEM,
	EDIBLE_ITEM_SPAWNER,
	EXPLOSION,

	NB_ETYPE
}
