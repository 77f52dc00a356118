/*
 * Lists popup kinds; PopupManager keys its popup lookup by these values.
 */
using UnityEngine;

public enum POPUPTYPE
{
	UNDEFINED = -1,

	PAUSE = 0,
	GAMEOVER,
	CHANGE_CONTROLS,
	MAIN,
	AI,
	RULES,
	TEAM,

	LEVELSTART_321_GO
}
