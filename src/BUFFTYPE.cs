/*
 * Enumerates buff kinds, with UNDEFINED as a negative sentinel.
 */
using UnityEngine;
using UnityEngine.UI;

public enum BUFFTYPE
{
	UNDEFINED = -1,

	GROUND = 0,
	DOUBLE_SPEED
}
