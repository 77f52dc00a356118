// Test helper: starts the game as the example host does, on the engine stand-in, and plays input.
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestGame
{
	/// <summary>
	/// A fresh engine with the example's scenes, SCENE loaded on that platform with those pads
	/// plugged, and no event left from a previous test.
	/// </summary>
	public static void Start(string scene, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, params string[] pads)
	{
		Engine.Reset();
		foreach (FieldInfo field in typeof(EventManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
		{
			(field.GetValue(null) as IDictionary)?.Clear();
			(field.GetValue(null) as IList)?.Clear();
		}
		Debug.writer = System.IO.TextWriter.Null;
		Application.platform = platform;
		Input.SetJoystickNames(pads);
		UnityEngine.Random.InitState(1);
		Scenes.Register();
		SceneManager.LoadScene(scene);
		Engine.Step();
	}

	/// <summary>
	/// Those keys are down for one frame.
	/// </summary>
	public static void Press(params KeyCode[] keys)
	{
		Hold(0f, keys);
	}

	public static void Hold(float seconds, params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			Input.SetKey(key, true);
		}
		Engine.Run(seconds);
		foreach (KeyCode key in keys)
		{
			Input.SetKey(key, false);
		}
	}

	public static void Click(float x, float y)
	{
		Input.SetMousePosition(new Vector3(x, y, 0f));
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMouseButton(0, false);
	}

	public static T Find<T>() where T : Object
	{
		return Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// The GameMain scene run past its fade and its 3-2-1-GO, so the level is INGAME.
	/// </summary>
	public static void StartLevel()
	{
		Start(Const.SCENE_GAMEMAIN);
		Engine.Run(5f);
	}
}
