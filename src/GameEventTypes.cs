/// <summary>
/// Names the events sent through EventManager, each with an explicit value; PopupPause and
/// PopupTeam add listeners for some of them when opened and remove those listeners when closed.
/// </summary>
public enum GameEventTypes
{
	UNDEFINED						= -1,

	NONE							= 0,
	MENU_PLAY						= 1,
	START_MODE_ONLINE				= 2,

	MENU_BACK						= 3,

	FADEIN_START					= 4,
	FADEIN_END						= 5,

	FADEOUT_START					= 6,
	FADEOUT_END						= 7,

	EXIT_GAME						= 8,

	INGAME_LEVELSTART_321GO_FINISHED	= 9,
	INGAME_RETRY					= 10,
	INGAME_EXIT						= 11,

	MENU_PAUSE_BACK					= 12,
	MENU_PAUSE_CHANGECONTROLS		= 13,
	MENU_PAUSE_EXIT					= 14,

	MENU_MAIN_1P					= 15,
	MENU_MAIN_2P					= 16,
	MENU_MAIN_RULES					= 17,

	MENU_AI_EASY					= 18,
	MENU_AI_MEDIUM					= 19,
	MENU_AI_HARD					= 20,

	MENU_TEAM_RED					= 21,
	MENU_TEAM_BLUE					= 22,

	MENU_RULES_BACK					= 23
}
