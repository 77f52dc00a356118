/*
 * Lists effect identifiers, with UNDEFINED as a negative sentinel.
 */
using UnityEngine;

public enum FXID
{
	UNDEFINED = -1,

	FAKEBALL = 0,
	SMOKE,
	SUPERBALL_TRAIL,
	LIMIT_BREAK,
	ACTIVE_KID,
	BOUNCE,
	HEARTS,
	HURRYUP
}
