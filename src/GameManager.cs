/*
 * Holds game state that lasts across scenes. A single instance, found lazily or set in Awake and
 * kept with DontDestroyOnLoad, creates one PlayerInput per available controller. It runs the pause
 * and game-over flows over all base entities and loads scenes behind a fade. Update keeps player
 * inputs in step with connected controllers, counts down to the game-over popup, and reads pause
 * buttons while an in-game scene is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// A lookup before any Awake sets up the instance found in the scene; that object's own Awake
	/// then finds itself already registered and does nothing.
	/// </summary>
	public static GameManager Instance {
		get {
			if(_instance == null) {
				_instance = GameObject.FindObjectOfType<GameManager>();
				// DontDestroyOnLoad works only on root objects, so the parent is cleared first.
				_instance.gameObject.transform.parent = null;
				DontDestroyOnLoad(_instance.gameObject);
				_instance.InitInstance();
			}
			return _instance;
		}
	}
	private static GameManager _instance = null;


	//------------------------

	public AudioClip inGameThemeClip;

	public GameObject playerInputPrefab;

	public GameObject[] prefabsRequiredForInit;

	public float fadeCountdown = 1.0f;

	public PlayerInput mainPlayerInput;
	public List<PlayerInput> localPlayerInputs = new List<PlayerInput>();

	public float gameOverDelay = 1f;
	private float m_gameOverCountdown = -1f;

	private string m_nextSceneToLoad = null;
	private bool m_isPauseActive;
	private bool m_isGameOverActive;

	private string m_gameVersion = "0.0.0";

    //------------------------
    void Awake() {
		if (_instance == null) {
			_instance = this;
			this.gameObject.transform.parent = null;
			DontDestroyOnLoad(this);
			InitInstance();
		}
		else if (this != _instance) {
			// Any second manager, such as one placed in a later scene, is destroyed so the first
			// one keeps its state.
			Destroy(this.gameObject);
		}
	}

	//------------------------
	void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		if (_instance != this) {
			return;
		}

		LoadInGameMusic();
	}

	public bool isPauseActive {
		get { return m_isPauseActive; }
	}

	public bool isGameOverActive {
		get { return m_isGameOverActive; }
	}

	public string GameVersion {
		get {
			return m_gameVersion;
		}
	}

	public PlayerInput GetKeyboardInput() {
		foreach (PlayerInput p in localPlayerInputs) {
			// Returns the first keyboard-driven input, or null if there is none.
			if (p.IsKeyboard()) {
				return p;
			}
		}
		return null;
	}

	public void GameOver() {

		List<IAtlasItem> baseList = new List<IAtlasItem>();
		// Fills baseList with every atlas entry of type BASE; the cast in the loop expects each
		// entry to be an Entity.
		WorldAtlas.Instance.GetByETYPE(ETYPE.BASE, ref baseList);


		foreach (Entity e in baseList) {
			e.Pause();
		}


		CameraManager.Instance.ChangeColor(CameraManager.CAMERACOLOR.GREY, true);

		MusicManager.Instance.StopMusic(false);

		// Update counts this down and opens the game-over popup once, on the frame it drops below
		// zero; later frames fail the positive test.
		m_gameOverCountdown = gameOverDelay;

		m_isGameOverActive = true;
	}

	public void Pause() {
		if (m_isPauseActive) {
			return;
		}

		// The pause flag is set only when this callback runs, 0.1 s later, while the cursor is
		// shown at once.
		StartCoroutine(Timer.Start(0.1f, false, () => {
			List<IAtlasItem> baseList = new List<IAtlasItem>();
			WorldAtlas.Instance.GetByETYPE(ETYPE.BASE, ref baseList);

			foreach (Entity e in baseList) {
				e.Pause();
			}

			CameraManager.Instance.ChangeColor(CameraManager.CAMERACOLOR.GREY, false);

			PopupManager.Instance.OpenPopup(POPUPTYPE.PAUSE);

			m_isPauseActive = true;
		}));

		Cursor.visible = true;
	}

	public void Unpause() {
		if (!m_isPauseActive) {
			return;
		}

		// Mirrors Pause: the deferred callback resumes entities and restores the camera colour and
		// popup, while the cursor is hidden at once.
		StartCoroutine(Timer.Start(0.1f, false, () => {
			List<IAtlasItem> baseList = new List<IAtlasItem>();
			WorldAtlas.Instance.GetByETYPE(ETYPE.BASE, ref baseList);

			foreach (Entity e in baseList) {
				e.Unpause();
			}

			CameraManager.Instance.ChangeColor(CameraManager.CAMERACOLOR.NORMAL, false);

			PopupManager.Instance.CloseCurrentPopup();

			m_isPauseActive = false;
		}));

		Cursor.visible = false;
	}

	public bool IsSceneLoading() {
		return (m_nextSceneToLoad != null);
	}

	public void LoadScene(string scene_, bool withTransition = true) {

		if (withTransition) {
			// Stays set until ChangeScene runs, so IsSceneLoading is true during the fade.
			m_nextSceneToLoad = scene_;

			EventManager.AddListener<BaseEvent>(GameEventTypes.FADEIN_END, OnLoadSceneFadeInEnd);
			FadeManager.instance.FadeIn();
		}
		else {
			ChangeScene(scene_);
		}
	}

	void OnLoadSceneFadeInEnd(BaseEvent e) {
		// The listener fires once: it is removed before the scene change so a later fade does not
		// load a scene again.
		EventManager.RemoveListener<BaseEvent>(GameEventTypes.FADEIN_END, OnLoadSceneFadeInEnd);
		ChangeScene(m_nextSceneToLoad);
		FadeManager.instance.FadeOut();
	}

	void ChangeScene(string newScene_) {
		m_isPauseActive = false;
		m_isGameOverActive = false;

		// Every pooled and playing effect is destroyed before the scene change.
		FXFactory.Instance.Reset();

		// The scene loads at end of frame; OnSceneLoaded then loads the music of the new scene.
		SceneManager.LoadScene(newScene_);
		m_nextSceneToLoad = null;

		Cursor.visible = true;
	}

	void LoadInGameMusic() {
		// Applies to every scene other than the four menu and end scenes; each such load rebuilds
		// the skin order list with five skins.
		if(IsCurrentSceneIsInGameScene()) {

			if (inGameThemeClip != null) {
				MusicManager.Instance.PlayMusic(inGameThemeClip);
			}

			//MicrowaveSkinOrder
			Microwave.skinsRandomList = new List<Microwave.SKIN> { Microwave.SKIN.SKIN1, Microwave.SKIN.SKIN2, Microwave.SKIN.SKIN3, Microwave.SKIN.SKIN4, Microwave.SKIN.SKIN5 };
		}
	}

	//------------------------
	// PLAYER INPUT

	public void ResetPlayerInputs() {
		DestroyPlayerInputs();

		GameInput.ResetControls();

		// One input per joystick plus one, as GetNbControllersAvailable counts.
		int nbPlayers = GameInput.GetNbControllersAvailable();

		for (int i = 0; i < nbPlayers; i++) {
			CreatePlayerInput();
		}
	}

	public void CreatePlayerInput() {
		GameObject go = Instantiate(playerInputPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.SetParent(this.transform);
		localPlayerInputs.Add(go.GetComponent<PlayerInput>());
	}

	public void DestroyPlayerInputs() {
		foreach(PlayerInput p in localPlayerInputs) {
			// Inputs owned through the legacy NetworkView are removed with Network.Destroy; all
			// others are destroyed locally.
			if (p.GetComponent<NetworkView>().isMine) {
				Network.Destroy(p.gameObject);
			}
			else {
				Destroy(p.gameObject);
			}
		}
		localPlayerInputs = new List<PlayerInput>();
	}

	//------------------------

	void Start() {
		ResetPlayerInputs();

		FadeManager.instance.SetFaddedIn();
		LoadInGameMusic();

		StartCoroutine(Timer.Start(fadeCountdown, false, () => {
			FadeManager.instance.FadeOut();
		}));

		Cursor.visible = true;
	}

	void Update() {

		// Only ever adds inputs. When a controller appears, the missing inputs are created, so 3
		// inputs with 4 available gives one more; none are removed when fewer are available.
		int nbPlayers = GameInput.GetNbControllersAvailable() - localPlayerInputs.Count;
		if (nbPlayers > 0) {
			for (int i = 0; i < nbPlayers; i++) {
				CreatePlayerInput();
			}
		}

		// Unity treats a destroyed input as equal to null, so after DestroyPlayerInputs the first
		// new input becomes the main one.
		if(null == mainPlayerInput && localPlayerInputs.Count > 0) {
			mainPlayerInput = localPlayerInputs[0];
		}

		if(m_isGameOverActive) {
			if(m_gameOverCountdown > 0f) {
				m_gameOverCountdown -= Time.deltaTime;

				if (m_gameOverCountdown < 0f) {
					Cursor.visible = true;
					PopupManager.Instance.OpenPopup(POPUPTYPE.GAMEOVER);
				}
			}
		}

		UpdateInGame();
	}

	public bool IsCurrentSceneIsInGameScene() {
		string sceneName =  SceneManager.GetActiveScene().name;
		if(sceneName == Const.SCENE_MENUSPLASH) {
			return false;
		}
		if (sceneName == Const.SCENE_MENURULES) {
			return false;
		}
		if (sceneName == Const.SCENE_MENUMAIN) {
			return false;
		}
		if (sceneName == Const.SCENE_ENDSCREEN) {
			return false;
		}
		return true;
	}

	private void UpdateInGame() {
		// Pause keys are ignored during game over, during scene loads and in menu scenes.
		if (isGameOverActive) {
			return;
		}

		if(IsSceneLoading()) {
			return;
		}

		if (!IsCurrentSceneIsInGameScene()) {
			return;
		}

		foreach (PlayerInput p in localPlayerInputs) {
			// The pause waits for the fight: a pause would replace the 3-2-1-GO popup for good.
			if (p.GetButtonDown(GameInput.BUTTON.MENU_PAUSE) && !m_isPauseActive && LevelManager.Instance.state == LevelManager.STATE.INGAME) {
				Pause();
			}

			if (p.GetButtonDown(GameInput.BUTTON.MENU_UNPAUSE) && m_isPauseActive) {
				Unpause();
			}
		}
	}
	//------------------------
	private void InitInstance() {
		EntityTypes.initTypeHierarchy();

		InstantiatePrefabsRequiredForInit();

		// The version is read from a "version" text asset in Resources and trimmed; if the asset
		// is missing, "0.0.0" stays.
		TextAsset txt = Resources.Load("version") as TextAsset;
		if (null != txt) {
			m_gameVersion = txt.text.Trim();
		}

        EventManager.AddListener<BaseEvent>(GameEventTypes.EXIT_GAME, OnExit);
		// Subscribed only by the first instance, from Awake or from a lookup before it, so later
		// copies destroyed in Awake never react to scene loads.
		SceneManager.sceneLoaded += (scene, mode) => OnSceneLoaded(scene, mode);
	}

	private void InstantiatePrefabsRequiredForInit() {
		foreach (GameObject prefab in prefabsRequiredForInit) {
			// Parented under the persistent manager, so these objects also survive scene loads.
			GameObject go = Instantiate(prefab);
			go.transform.SetParent(this.transform);
		}
	}

	//--------------------------------------------------------------
	#region EVENTS

	void OnExit(BaseEvent e) {
		// The listener is removed first, so the quit runs once.
		EventManager.RemoveListener<BaseEvent>(GameEventTypes.EXIT_GAME, OnExit);

		Application.Quit();
	}

	#endregion EVENTS
	//--------------------------------------------------------------
 }
