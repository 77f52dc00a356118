using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the level: the 3-2-1-GO countdown, then INGAME with the item waves, until the first
/// microwave dies and the level ends with the survivor's victory and the game over.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public enum STATE
	{
		UNDEFINED = -1,

		LEVELSTART = 0,
		INGAME,
		LEVELEND
	}

	public static LevelManager Instance = null;

	[System.NonSerialized]
	public STATE state = STATE.UNDEFINED;

	private List<Microwave> m_microwavesList = new List<Microwave>();

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		state = STATE.LEVELSTART;
		EventManager.AddListener<BaseEvent>(GameEventTypes.INGAME_LEVELSTART_321GO_FINISHED, On321GoFinished);
		PopupManager.Instance.OpenPopup(POPUPTYPE.LEVELSTART_321_GO);
	}

	/// <summary>
	/// A level left before its end (retry or exit from the pause) drops its listeners too.
	/// </summary>
	void OnDestroy()
	{
		RemoveListeners();
	}

	private void RemoveListeners()
	{
		EventManager.RemoveListener<BaseEvent>(GameEventTypes.INGAME_LEVELSTART_321GO_FINISHED, On321GoFinished);

		foreach (Microwave microwave in m_microwavesList)
		{
			microwave.onDieDelegate -= OnMicrowaveDie;
		}
		m_microwavesList.Clear();
	}

	void On321GoFinished(BaseEvent e)
	{
		EventManager.RemoveListener<BaseEvent>(GameEventTypes.INGAME_LEVELSTART_321GO_FINISHED, On321GoFinished);

		state = STATE.INGAME;

		List<IAtlasItem> microwaveList = new List<IAtlasItem>();
		WorldAtlas.Instance.GetByETYPE(ETYPE.MICROWAVE, ref microwaveList);
		foreach (Microwave microwave in microwaveList)
		{
			microwave.onDieDelegate += OnMicrowaveDie;
			m_microwavesList.Add(microwave);
		}

		SpawnManager.Instance.StartWaves();
		HUDFooter.Instance.PlayFightAnim();
	}

	/// <summary>
	/// The first death ends the level. The survivor, if any still lives, plays its victory and the
	/// footer shows its player; with nobody left alive the footer shows a draw.
	/// </summary>
	void OnMicrowaveDie(Alive deadEntity)
	{
		state = STATE.LEVELEND;

		SpawnManager.Instance.StopWaves();

		Microwave survivor = null;
		foreach (Microwave microwave in m_microwavesList)
		{
			if (microwave != deadEntity && !microwave.IsDead())
			{
				survivor = microwave;
			}
		}

		RemoveListeners();

		if (null != survivor)
		{
			survivor.PlayVictoryAnim();

			switch (survivor.controller.playerType)
			{
				case Const.PLAYER_TYPE.P1:
					HUDFooter.Instance.PlayP1WinAnim();
					break;
				case Const.PLAYER_TYPE.P2:
					HUDFooter.Instance.PlayP2WinAnim();
					break;
			}
		}
		else
		{
			HUDFooter.Instance.PlayDrawAnim();
		}

		GameManager.Instance.GameOver();
	}
}
