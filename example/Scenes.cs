// Example host, playing Unity's part: the scene builders (what the Unity scenes and prefabs hold).
using System.Collections.Generic;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every scene of the game with its own scripts, their fields and the children they look
/// up. Art is blank: sprites and clips are named placeholders, animators play nothing.
/// </summary>
public static class Scenes
{
    // Clips by name, so that two scenes share a clip as they would share a Unity asset.
    static readonly Dictionary<string, AudioClip> s_clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Each scene name is paired with the builder that creates its objects. Register must run
    /// before the scene is loaded.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(Const.SCENE_MENUSPLASH, BuildSplash);
        Engine.RegisterScene(Const.SCENE_MENURULES, BuildRules);
        Engine.RegisterScene(Const.SCENE_MENUMAIN, BuildMenuMain);
        Engine.RegisterScene(Const.SCENE_GAMEMAIN, BuildGame);
        Engine.RegisterScene(Const.SCENE_ENDSCREEN, BuildEndScreen);
    }

    //### helpers ###############################################

    // A scene object, or a child of parent (the child of a prefab is part of that prefab).
    static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f)
    {
        // The object is created at the root and then reparented.
        GameObject go = new GameObject(name);
        if (null != parent)
        {
            go.transform.SetParent(parent.transform);
        }
        // Position is set after parenting and is the world position, so children take absolute
        // coordinates, such as a cursor at x - 180. z is always 0.
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    // A UI object: its rectangle in screen pixels (centre x, y and size w, h).
    static GameObject Ui(string name, GameObject parent, float x, float y, float w, float h)
    {
        GameObject go = Obj(name, parent, x, y);
        // x and y give the centre of the rectangle and sizeDelta gives its width and height.
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        return go;
    }

    static GameObject MakeCanvas(GameObject parent)
    {
        // Centred at 640, 360 with a size of 1280 by 720, the canvas spans 0 to 1280 across and 0
        // to 720 up.
        GameObject go = Ui("Canvas", parent, 640f, 360f, 1280f, 720f);
        go.AddComponent<Canvas>();
        return go;
    }

    static Text Label(GameObject parent, string name, float x, float y, string text)
    {
        // Every label is 600 by 60 pixels, whatever its text.
        Text t = Ui(name, parent, x, y, 600f, 60f).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static AudioClip Clip(string name, float length)
    {
        AudioClip clip;
        // A missing entry, or one that now compares equal to null, makes a new clip under that
        // name. Otherwise the cached clip is returned: MainTheme is created by the first builder
        // that asks for it and reused by later scenes.
        if (!s_clips.TryGetValue(name, out clip) || null == clip)
        {
            clip = AudioClip.Create(name, length);
            s_clips[name] = clip;
        }
        return clip;
    }

    static Sprite Spr(string name, float w, float h)
    {
        // The sprite has only a rectangle of w by h from the origin, and no image.
        return Sprite.Create(name, new Rect(0f, 0f, w, h));
    }

    static SpriteRenderer Renderer(GameObject parent, string name, float x, float y)
    {
        SpriteRenderer renderer = Obj(name, parent, x, y).AddComponent<SpriteRenderer>();
        // Every renderer gets a 64 by 64 sprite named after its own object.
        renderer.sprite = Spr(name, 64f, 64f);
        return renderer;
    }

    // A menu button: children cursor and states/selected|idle|disabled.
    static ButtonMenu Button(GameObject parent, string name, float x, float y, GameEventTypes eventType)
    {
        // The button is 300 by 60, with its cursor 180 pixels left of centre and its three state
        // children at the centre.
        GameObject go = Ui(name, parent, x, y, 300f, 60f);
        Obj("cursor", go, x - 180f, y);
        GameObject states = Obj("states", go, x, y);
        Obj("selected", states, x, y);
        Obj("idle", states, x, y);
        Obj("disabled", states, x, y);
        // The script is added after its children, so anything it looks up when added already
        // exists.
        ButtonMenu button = go.AddComponent<ButtonMenu>();
        button.eventType = eventType;
        return button;
    }

    // A column of buttons under a ButtonsInputHandler, from y = 420 down by 80 px.
    static void Buttons(GameObject popup, GameEventTypes backSignal, params (string name, GameEventTypes ev)[] buttons)
    {
        // The group holds the buttons and their input handler. Four buttons land at y 420, 340,
        // 260 and 180.
        GameObject group = Obj("Buttons", popup);
        for (int i = 0; i < buttons.Length; i++)
        {
            Button(group, buttons[i].name, 640f, 420f - 80f * i, buttons[i].ev);
        }
        // BackSignal is the event sent for cancel; passing UNDEFINED, as the AI and game-over
        // popups do, turns cancel off.
        group.AddComponent<ButtonsInputHandler>().BackSignal = backSignal;
    }

    // A team button: children states/idle|selected and cursors/cursor1|cursor2.
    static ButtonMultipleController TeamButton(GameObject parent, string name, float x, float y, float w, float h)
    {
        // The states sit at the centre, with cursor1 60 pixels to the left and cursor2 60 pixels
        // to the right.
        GameObject go = Ui(name, parent, x, y, w, h);
        GameObject states = Obj("states", go, x, y);
        Obj("idle", states, x, y);
        Obj("selected", states, x, y);
        GameObject cursors = Obj("cursors", go, x, y);
        Obj("cursor1", cursors, x - 60f, y);
        Obj("cursor2", cursors, x + 60f, y);
        return go.AddComponent<ButtonMultipleController>();
    }

    // A full-screen click area with the menu script (splash, rules, end screen).
    static T ClickScreen<T>(string name) where T : MonoBehaviour
    {
        // Each click screen gets its own full-screen canvas. ButtonBase goes on before the menu
        // script T, on the same object.
        GameObject go = Ui(name, MakeCanvas(null), 640f, 360f, 1280f, 720f);
        go.AddComponent<ButtonBase>();
        return go.AddComponent<T>();
    }

    //### GameManager (in every scene) ##########################

    static void AddGameManager()
    {
        // Each scene builds its own GameManager and its own copies of the manager objects.
        GameObject go = Obj("GameManager");
        GameManager gm = go.AddComponent<GameManager>();
        gm.inGameThemeClip = Clip("InGameTheme", 120f);

        // The PlayerInput prefab carries PlayerInput and NetworkView; GameManager holds it as
        // playerInputPrefab.
        GameObject input = Engine.CreatePrefab("PlayerInput");
        input.AddComponent<PlayerInput>();
        input.AddComponent<NetworkView>();
        gm.playerInputPrefab = input;

        // The managers: InputManager before GameInput, as GameInput reads its bindings on Awake.
        GameObject managers = Engine.CreatePrefab("Managers");
        // The fade image starts opaque black, so a scene opens black until FadeOut clears it.
        GameObject fade = Ui("FadeManager", managers, 640f, 360f, 1280f, 720f);
        fade.AddComponent<Canvas>();
        fade.AddComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
        GameObject music = Obj("MusicManager", managers);
        music.AddComponent<AudioSource>();
        GameObject sound = Obj("SoundEffectManager", managers);
        // The AudioChannel prefab's AudioSource becomes the source SoundEffectManager is given for
        // its channels.
        GameObject channel = Engine.CreatePrefab("AudioChannel");
        managers.AddComponent<EventManager>();
        managers.AddComponent<InputManager>();
        managers.AddComponent<GameInput>();
        // FadeManager goes on after the Image, because its Awake takes the image with
        // GetComponentInChildren.
        fade.AddComponent<FadeManager>();
        // MusicManager shares its object with the AudioSource whose clip PrintState reports.
        music.AddComponent<MusicManager>();
        sound.AddComponent<SoundEffectManager>().sourceChannelPrefab = channel.AddComponent<AudioSource>();
        SoundMenuManager menuSound = managers.AddComponent<SoundMenuManager>();
        menuSound.buttonSelectSound = Clip("ButtonSelect", 0.2f);
        menuSound.buttonValidateSound = Clip("ButtonValidate", 0.4f);
        managers.AddComponent<SettingsManager>();
        // The whole Managers prefab is the single entry of prefabsRequiredForInit.
        gm.prefabsRequiredForInit = new GameObject[] { managers };
    }

    //### FXFactory (in every scene) ############################

    // The effects belong to the scene: its own factory, outside the GameManager and its prefab.
    static FXFactory AddFXFactory()
    {
        // Each of the five builders calls this once.
        return Obj("FXFactory").AddComponent<FXFactory>();
    }

    //### menus #################################################

    static void BuildSplash()
    {
        AddGameManager();
        AddFXFactory();
        // The splash, rules and main-menu scenes share the MainTheme clip through the clip cache.
        ClickScreen<MenuSplash>("MenuSplash").mainThemeClip = Clip("MainTheme", 90f);
        GameObject canvas = MakeCanvas(null);
        Label(canvas, "Title", 640f, 400f, "Microwaves");
        // The version label starts empty near the bottom right, at 1180, 20, and carries
        // UITextVersion.
        Label(canvas, "Version", 1180f, 20f, "").gameObject.AddComponent<UITextVersion>();
    }

    static void BuildRules()
    {
        AddGameManager();
        AddFXFactory();
        ClickScreen<MenuRules>("MenuRules").mainThemeClip = Clip("MainTheme", 90f);
        // The label starts empty; I18nText is given both a default text and a French text.
        I18nText rules = Label(MakeCanvas(null), "Rules", 640f, 360f, "").gameObject.AddComponent<I18nText>();
        rules.textDefault = "Grab the falling food, wait for it to explode and blast the other microwaves. Last one standing wins.";
        rules.textFR = "Attrapez la nourriture qui tombe, attendez qu'elle explose et soufflez les autres micro-ondes. Le dernier debout gagne.";
    }

    static void BuildEndScreen()
    {
        AddGameManager();
        AddFXFactory();
        // Unlike the splash and rules screens, the end screen is given no theme clip.
        ClickScreen<MenuEndScreen>("MenuEndScreen");
        Label(MakeCanvas(null), "Thanks", 640f, 360f, "Thanks for playing");
    }

    static void BuildMenuMain()
    {
        AddGameManager();
        AddFXFactory();
        AudioClip theme = Clip("MainTheme", 90f);
        Obj("MenuMain").AddComponent<MenuMain>().mainThemeClip = theme;

        GameObject popups = Obj("PopupManager");
        // Every popup below is a child of this one canvas under PopupManager.
        GameObject canvas = MakeCanvas(popups);

        GameObject main = Obj("PopupMain", canvas);
        // The four buttons run from y 420 down to 180, and cancel sends MENU_BACK.
        Buttons(main, GameEventTypes.MENU_BACK, ("1P", GameEventTypes.MENU_MAIN_1P), ("2P", GameEventTypes.MENU_MAIN_2P),
            ("Rules", GameEventTypes.MENU_MAIN_RULES), ("Play", GameEventTypes.MENU_PLAY));
        main.AddComponent<PopupMain>().mainThemeClip = theme;

        // Cancel is off here: MenuMain takes MENU_BACK as "back to the splash".
        GameObject ai = Obj("PopupAI", canvas);
        Buttons(ai, GameEventTypes.UNDEFINED, ("Easy", GameEventTypes.MENU_AI_EASY), ("Medium", GameEventTypes.MENU_AI_MEDIUM),
            ("Hard", GameEventTypes.MENU_AI_HARD));
        ai.AddComponent<PopupAI>();

        GameObject team = Obj("PopupTeam", canvas);
        // Red sits left and Blue right, both at y 400. NoSelection is smaller and sits below them,
        // at 640, 180.
        ButtonMultipleController red = TeamButton(team, "Red", 400f, 400f, 300f, 200f);
        ButtonMultipleController blue = TeamButton(team, "Blue", 880f, 400f, 300f, 200f);
        ButtonMultipleController none = TeamButton(team, "NoSelection", 640f, 180f, 300f, 100f);
        Text plug = Label(team, "PlugText", 640f, 60f, "Plug in a controller for player 2");
        PopupTeam popupTeam = team.AddComponent<PopupTeam>();
        popupTeam.btnRedTeam = red;
        popupTeam.btnBlueTeam = blue;
        popupTeam.noSelection = none;
        // PopupTeam is given the label's GameObject, not its Text.
        popupTeam.plugText = plug.gameObject;

        GameObject howTo = Obj("PopupHowTo", canvas);
        Label(howTo, "HowTo", 640f, 500f, "Move with the stick, grab food with Catch, blast the others.");
        Buttons(howTo, GameEventTypes.MENU_RULES_BACK, ("Back", GameEventTypes.MENU_RULES_BACK));
        howTo.AddComponent<PopupHowTo>();

        // PopupManager is added last, once all four popups exist, with MAIN as its default.
        popups.AddComponent<PopupManager>().defaultPopup = POPUPTYPE.MAIN;
    }

    //### game ##################################################

    // An item prefab: sprite child, physics collider child on layer EdibleItemPhysic.
    static EdibleItem ItemPrefab(string name, EdibleItem.CATEGORY category, EdibleItem.GRAB_ACTION action, float explosionTime)
    {
        // The item prefab has a sprite child and a physic child, and its Rigidbody2D sits on the
        // root.
        GameObject go = Engine.CreatePrefab(name);
        Renderer(go, "sprite", 0f, 0f);
        GameObject physic = Obj("physic", go);
        physic.layer = LayerMask.NameToLayer("EdibleItemPhysic");
        physic.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        go.AddComponent<Rigidbody2D>();
        EdibleItem item = go.AddComponent<EdibleItem>();
        item.category = category;
        item.grabAction = action;
        item.explosionTime = explosionTime;
        // The range of 3.5 matches the maxRange of the Explosion prefab built in BuildGame.
        item.explosionRange = 3.5f;
        item.explosionDamage = 1;
        return item;
    }

    static void MakeMicrowave(string name, Const.PLAYER_TYPE player, float x, Explosion explosion, GameObject victory)
    {
        GameObject go = Obj(name, null, x, 0f);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1f);
        GameObject skins = Renderer(go, "skins", x, 0f).gameObject;
        // The names "skin0" + i give skin01 to skin05, each a renderer under the "skins" renderer.
        for (int i = 1; i <= 5; i++)
        {
            Renderer(skins, "skin0" + i, x, 0f);
        }
        // The timer anchor sits one unit above the microwave.
        GameObject anchor = Obj("anchorTimerText", go, x, 1f);

        // The Microwave script is added after the body components and the children it is given.
        Microwave microwave = go.AddComponent<Microwave>();
        microwave.lifeMax = 3;
        microwave.speedMax = 4f;
        microwave.acceleration = 20f;
        microwave.friction = 20f;
        microwave.explosionPrefab = explosion;
        microwave.victoryPrefab = victory;
        microwave.anchorTimerText = anchor;
        // The skins object is the single entry of skinsParentList.
        microwave.skinsParentList.Add(skins);
        microwave.openDoorClip = Clip("OpenDoor", 0.5f);
        microwave.readyClip = Clip("Ready", 0.5f);
        microwave.explosionClip = Clip("Explosion", 1f);
        microwave.heatingClip = Clip("Heating", 3f);
        microwave.hitSound = Clip("Hit", 0.5f);
        microwave.dyingSound = Clip("Dying", 1f);
        // MicrowaveController is added last and sets which player drives this microwave.
        go.AddComponent<MicrowaveController>().playerType = player;
    }

    static void LifeBar(GameObject canvas, string name, Const.PLAYER_TYPE player, float x, int lives)
    {
        // The bar is 80 pixels wide per life, and its points are centred on x. For x 160 and 3
        // lives, PV1 to PV3 land at 80, 160 and 240.
        GameObject bar = Ui(name, canvas, x, 680f, 80f * lives, 60f);
        for (int i = 1; i <= lives; i++)
        {
            Ui("PV" + i, bar, x + 80f * (i - 1) - 40f * (lives - 1), 680f, 60f, 60f).AddComponent<Image>();
        }
        bar.AddComponent<HUDLifeBar>().playerType = player;
    }

    static void TimerLabel(GameObject canvas, string name, BubbleTimerText.PLAYER player)
    {
        // The timer sits at 0, 0 as an 80 by 50 image with a child Text, and PrintState reads that
        // child's text.
        GameObject go = Ui(name, canvas, 0f, 0f, 80f, 50f);
        go.AddComponent<Image>();
        Label(go, "Text", 0f, 0f, "");
        go.AddComponent<BubbleTimerText>().player = player;
    }

    static SpeechBubble BubblePrefab(string name, float w, float h)
    {
        GameObject go = Engine.CreatePrefab(name);
        // The prefab has a RectTransform of the given size and an empty Text child.
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        Label(go, "Text", 0f, 0f, "");
        return go.AddComponent<SpeechBubble>();
    }

    static void BuildGame()
    {
        AddGameManager();
        // Only the game scene has a WorldAtlas and a LevelManager.
        Obj("WorldAtlas").AddComponent<WorldAtlas>();
        Obj("LevelManager").AddComponent<LevelManager>();

        GameObject cam = Obj("Main Camera");
        cam.transform.position = new Vector3(0f, 0f, -10f);
        // The MainCamera tag is what Camera.main looks for.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().orthographicSize = 5f;
        cam.AddComponent<CameraManager>();
        cam.AddComponent<GreyScale>();
        cam.AddComponent<CameraAutoScale>();
        Obj("SortingOrderOffsetManager").AddComponent<SortingOrderOffsetManager>();

        // The fake ball, the effect with a script of its own.
        GameObject ball = Engine.CreatePrefab("FakeBall");
        ball.AddComponent<SpriteRenderer>().sprite = Spr("FakeBall", 32f, 32f);
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<FXFakeBall>();
        // The FakeBall prefab is registered under FXID.FAKEBALL in this scene's own factory.
        AddFXFactory().fxPoolInfoList.Add(new FXFactory.PoolInfo { id = FXID.FAKEBALL, prefab = ball });

        // Spawn points on the 16 x 9 field, one just above each microwave.
        GameObject spawn = Obj("SpawnManager");
        // The array holds x, y pairs: six spawners at (-6, -3), (-3, 1.5), (0, 2), (0, -3), (3,
        // 1.5) and (6, -3).
        float[] spots = { -6f, -3f, -3f, 1.5f, 0f, 2f, 0f, -3f, 3f, 1.5f, 6f, -3f };
        for (int i = 0; i < spots.Length; i += 2)
        {
            // i / 2 + 1 numbers the spawners from Spawner1 to Spawner6.
            GameObject spawner = Obj("Spawner" + (i / 2 + 1), spawn, spots[i], spots[i + 1]);
            spawner.AddComponent<SpriteRenderer>();
            spawner.AddComponent<EdibleItemSpawner>();
        }
        SpawnManager spawnManager = spawn.AddComponent<SpawnManager>();
        spawnManager.spawnInterval = 5f;
        spawnManager.itemsPrefabList.Add(ItemPrefab("Carrot", EdibleItem.CATEGORY.VEGETABLE, EdibleItem.GRAB_ACTION.START_TIMER, 3f));
        spawnManager.itemsPrefabList.Add(ItemPrefab("Steak", EdibleItem.CATEGORY.MEAT, EdibleItem.GRAB_ACTION.START_TIMER, 3f));
        spawnManager.itemsPrefabList.Add(ItemPrefab("Rice", EdibleItem.CATEGORY.STARCHY_FOOD, EdibleItem.GRAB_ACTION.START_TIMER, 3f));
        // CupNoodle is kept apart from the regular item list; its explosion time is 0 and it is
        // set to explode immediately.
        spawnManager.cupNoodlePrefab = ItemPrefab("CupNoodle", EdibleItem.CATEGORY.CUP_NOODLE, EdibleItem.GRAB_ACTION.EXPLODE_IMMEDIATLY, 0f);

        GameObject explosionGo = Engine.CreatePrefab("Explosion");
        Renderer(explosionGo, "ring", 0f, 0f);
        // The single explosion prefab is shared by both microwaves.
        Explosion explosion = explosionGo.AddComponent<Explosion>();
        explosion.propagationSpeed = 8f;
        explosion.maxRange = 3.5f;
        explosion.colorMeat = new Color(1f, 0.3f, 0.3f, 1f);
        explosion.colorVegetables = new Color(0.3f, 1f, 0.3f, 1f);
        explosion.colorStarchyFood = new Color(1f, 1f, 0.3f, 1f);
        GameObject victory = Engine.CreatePrefab("Victory");
        victory.AddComponent<SpriteRenderer>();
        victory.AddComponent<Animator>();
        // P1 stands at x -3 and P2 at x 3, both on y 0.
        MakeMicrowave("MicrowaveP1", Const.PLAYER_TYPE.P1, -3f, explosion, victory);
        MakeMicrowave("MicrowaveP2", Const.PLAYER_TYPE.P2, 3f, explosion, victory);

        // UI: HUD, popups and speech bubbles, in screen pixels.
        GameObject ui = Obj("UIManager");
        GameObject hud = Obj("HUDManager", ui);
        GameObject hudCanvas = MakeCanvas(hud);
        // Each bar gets 3 points, matching the lifeMax of 3 given to each microwave, and the bars
        // sit at x 160 and 1120.
        LifeBar(hudCanvas, "LifeBarP1", Const.PLAYER_TYPE.P1, 160f, 3);
        LifeBar(hudCanvas, "LifeBarP2", Const.PLAYER_TYPE.P2, 1120f, 3);
        GameObject footer = Ui("Footer", hudCanvas, 640f, 40f, 600f, 80f);
        footer.AddComponent<Animator>();
        footer.AddComponent<HUDFooter>();
        TimerLabel(hudCanvas, "TimerP1", BubbleTimerText.PLAYER.P1);
        TimerLabel(hudCanvas, "TimerP2", BubbleTimerText.PLAYER.P2);
        // HUDManager is added after all the HUD children exist.
        hud.AddComponent<HUDManager>();

        GameObject popups = Obj("PopupManager", ui);
        GameObject canvas = MakeCanvas(popups);
        GameObject pause = Obj("PopupPause", canvas);
        // Cancel on the pause popup sends the same MENU_PAUSE_BACK event as its Back button.
        Buttons(pause, GameEventTypes.MENU_PAUSE_BACK, ("Back", GameEventTypes.MENU_PAUSE_BACK), ("Retry", GameEventTypes.INGAME_RETRY),
            ("Controls", GameEventTypes.MENU_PAUSE_CHANGECONTROLS), ("Exit", GameEventTypes.MENU_PAUSE_EXIT));
        pause.AddComponent<PopupPause>();
        GameObject gameOver = Obj("PopupGameOver", canvas);
        // The game-over popup has cancel off, so only Retry or Exit leave it.
        Buttons(gameOver, GameEventTypes.UNDEFINED, ("Retry", GameEventTypes.INGAME_RETRY), ("Exit", GameEventTypes.INGAME_EXIT));
        gameOver.AddComponent<PopupGameOver>().gameOverSound = Clip("GameOver", 2f);
        GameObject go321 = Obj("Popup321Go", canvas);
        GameObject imageText = Ui("ImageText", go321, 640f, 360f, 256f, 256f);
        Image image = imageText.AddComponent<Image>();
        imageText.AddComponent<Animator>();
        Popup321Go popup321 = go321.AddComponent<Popup321Go>();
        popup321.imageText = image;
        popup321.spriteText3 = Spr("Text3", 200f, 256f);
        popup321.spriteText2 = Spr("Text2", 200f, 256f);
        popup321.spriteText1 = Spr("Text1", 200f, 256f);
        // The "Go" sprite is twice as wide as the digit sprites.
        popup321.spriteTextGo = Spr("TextGo", 400f, 256f);
        popup321.counterSound = Clip("Counter", 4f);
        GameObject controls = Obj("PopupChangeControls", canvas);
        Label(controls, "Text", 640f, 360f, "");
        controls.AddComponent<PopupChangeControls>();
        // No defaultPopup is set here; LevelManager opens the countdown popup from its Start.
        popups.AddComponent<PopupManager>();

        GameObject speech = Obj("SpeechManager", ui);
        MakeCanvas(speech);
        SpeechManager speechManager = speech.AddComponent<SpeechManager>();
        speechManager.SpeechBubbleSmallPrefab = BubblePrefab("SpeechBubbleSmall", 200f, 80f);
        speechManager.SpeechBubbleBigPrefab = BubblePrefab("SpeechBubbleBig", 400f, 160f);
        // UIManager goes on the root last, after the HUD, the popups and the speech manager.
        ui.AddComponent<UIManager>();
    }
}
