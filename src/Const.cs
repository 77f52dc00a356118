using UnityEngine;

/// <summary>
/// Scene names and player slots shared by the menus, popups and in-game scripts. FXID and
/// POPUPTYPE stand beside it in Const.FX.cs and Const.Popup.cs.
/// </summary>
public class Const
{
	public const string SCENE_MENUSPLASH	= "MenuSplash";
	public const string SCENE_MENURULES		= "MenuRules";
	public const string SCENE_MENUMAIN		= "MenuMain";
	public const string SCENE_GAMEMAIN		= "GameMain";
	public const string SCENE_ENDSCREEN		= "EndScreen";

	public enum PLAYER_TYPE
	{
		UNDEFINED = -1,

		P1 = 0,
		P2
	}
}
