// Example host, playing Unity's part: loads a scene, runs fixed frames and feeds typed input.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Console player: `dotnet run --project example [-- SCENE]`, then one command a line.
/// </summary>
internal static class Program
{
    const string Usage = "usage: press KEY... | hold KEY... SECONDS | wait SECONDS | click X Y | state | quit";

    public static void Main(string[] args)
    {
        // A fixed seed makes UnityEngine.Random give the same sequence on every run, so the same
        // typed commands replay the same random draws.
        UnityEngine.Random.InitState(12345);
        Scenes.Register();
        // Registration comes before the first load, which names one of the registered scenes: the
        // first program argument if one is given, or else the splash.
        SceneManager.LoadScene(args.Length > 0 ? args[0] : Const.SCENE_MENUSPLASH);
        // One frame is stepped before any input is read, so the first command meets a scene that
        // has already run once.
        Engine.Step();

        string line;
        // Reading stops at end of input, when ReadLine returns null, or once Engine.quitRequested
        // is set; the flag is checked before each read.
        while (!Engine.quitRequested && null != (line = System.Console.ReadLine()))
        {
            // Spaces and tabs both split words, and empty entries are dropped, so several spaces
            // count as one. A blank line gives no words and is skipped without printing the usage.
            string[] words = line.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 && !Command(words))
            {
                break;
            }
        }
    }

    // Runs one command; false on quit.
    static bool Command(string[] w)
    {
        List<KeyCode> keys;
        // Every failed argument check breaks out of the switch into the usage message. Each valid
        // command returns true on its own, and so does an unknown verb once the usage is printed.
        switch (w[0])
        {
            case "press":
                // Every word after the verb must parse as a key, or the whole command is rejected.
                // The keys stay down for exactly one frame, and Release spends a second one, so
                // "press Space" advances two frames.
                if (w.Length < 2 || null == (keys = Keys(w, 1, w.Length)))
                {
                    break;
                }
                SetKeys(keys, true);
                Engine.Step();
                Release(keys);
                return true;
            case "hold":
                float seconds;
                // The last word is the duration and every word between it and the verb is a key.
                // For "hold LeftArrow Space 1.5", Length is 4, so Keys reads w[1] and w[2], and
                // seconds comes from w[3].
                if (w.Length < 3 || null == (keys = Keys(w, 1, w.Length - 1)) || !Number(w[w.Length - 1], out seconds))
                {
                    break;
                }
                SetKeys(keys, true);
                Engine.Run(seconds);
                Release(keys);
                return true;
            case "wait":
                float wait;
                // wait takes exactly one number and changes no input.
                if (w.Length != 2 || !Number(w[1], out wait))
                {
                    break;
                }
                Engine.Run(wait);
                return true;
            case "click":
                float x, y;
                // click needs exactly two numbers, X then Y, with nothing after them.
                if (w.Length != 3 || !Number(w[1], out x) || !Number(w[2], out y))
                {
                    break;
                }
                // The position is in screen pixels, the same space as the UI rectangles that
                // Scenes builds around a canvas centred at 640, 360.
                Input.SetMousePosition(new Vector3(x, y, 0f));
                Input.SetMouseButton(0, true);
                // The button is down for one frame and up for the next, so a click costs two
                // frames and the game sees both the press and the release.
                Engine.Step();
                Input.SetMouseButton(0, false);
                Engine.Step();
                return true;
            case "state":
                // A frame is stepped first, so the printout reflects the state after one more
                // update.
                Engine.Step();
                PrintState();
                return true;
            case "quit":
                return false;
        }
        System.Console.WriteLine(Usage);
        return true;
    }

    /// <summary>
    /// Parses the words from index from up to, but not including, index to as KeyCode names,
    /// ignoring case. A single bad word makes the result null, so no key of that command is
    /// applied.
    /// </summary>
    static List<KeyCode> Keys(string[] w, int from, int to)
    {
        List<KeyCode> keys = new List<KeyCode>();
        for (int i = from; i < to; i++)
        {
            KeyCode key;
            // Enum.TryParse also accepts any integer string, even one that matches no member.
            // Words that parse as int are therefore rejected, and only key names count.
            if (!System.Enum.TryParse(w[i], true, out key) || int.TryParse(w[i], out _))
            {
                return null;
            }
            keys.Add(key);
        }
        return keys;
    }

    static void SetKeys(List<KeyCode> keys, bool down)
    {
        foreach (KeyCode key in keys)
        {
            Input.SetKey(key, down);
        }
    }

    // Keys up, and one frame for the game to see them released (so that a next press is a new one).
    static void Release(List<KeyCode> keys)
    {
        SetKeys(keys, false);
        Engine.Step();
    }

    static bool Number(string s, out float value)
    {
        // The invariant culture reads "0.5" the same on any machine locale. NumberStyles.Float
        // allows a sign, a decimal point and an exponent, but no thousands separators.
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    //### state: what the screen shows, one line per item #######

    static string F(float v)
    {
        // Values smaller than 0.005 in magnitude print as 0.00, so -0.003 shows "0.00" and not
        // "-0.00". The output always has two decimals.
        return (Mathf.Abs(v) < 0.005f ? 0f : v).ToString("0.00", CultureInfo.InvariantCulture);
    }

    static void Out(string line)
    {
        // The two-space indent marks item lines as part of the "state:" line printed before them.
        System.Console.WriteLine("  " + line);
    }

    // Every component T of the scene (DontDestroyOnLoad objects included), inactive ones too.
    static List<T> All<T>() where T : Component
    {
        // GetComponentsInChildren with true includes the root's own components and inactive
        // descendants.
        List<T> list = new List<T>();
        foreach (GameObject root in Engine.SceneObjects())
        {
            list.AddRange(root.GetComponentsInChildren<T>(true));
        }
        return list;
    }

    static void PrintState()
    {
        // An alpha of 1.00 means the fade image is fully opaque black. "-" is printed when no
        // FadeManager has set its static instance.
        string fade = null != FadeManager.instance ? F(FadeManager.instance.GetComponentInChildren<Image>().color.a) : "-";
        // This shows the clip assigned to the MusicManager's AudioSource, whether or not that
        // source is playing.
        AudioClip music = null != MusicManager.Instance ? MusicManager.Instance.GetComponent<AudioSource>().clip : null;
        System.Console.WriteLine("state: time " + F(Time.time) + " scene " + SceneManager.GetActiveScene().name
            + " fade " + fade + " music " + (null != music ? music.name : "none"));

        List<string> popups = new List<string>();
        foreach (APopup popup in All<APopup>())
        {
            if (popup.isActiveAndEnabled)
            {
                popups.Add(popup.GetPopupType().ToString());
            }
        }
        Out("popups: " + (popups.Count > 0 ? string.Join(" ", popups) : "none"));

        // Each selected and enabled menu button gets its own line, so more than one can appear.
        foreach (ButtonMenu button in All<ButtonMenu>())
        {
            if (button.isActiveAndEnabled && button.selected)
            {
                Out("selected button: " + button.gameObject.name);
            }
        }
        foreach (ButtonMultipleController button in All<ButtonMultipleController>())
        {
            if (!button.isActiveAndEnabled)
            {
                continue;
            }
            string cursors = "";
            // Enumerating a Transform visits its direct children, here the cursor1 and cursor2
            // objects that Scenes.TeamButton puts under "cursors".
            foreach (Transform cursor in button.transform.Find("cursors"))
            {
                // Only cursors whose own activeSelf is set are listed. With just cursor2 active,
                // the line reads "cursors cursor2".
                cursors += cursor.gameObject.activeSelf ? " " + cursor.gameObject.name : "";
            }
            Out("team button " + button.gameObject.name + ": cursors" + (cursors.Length > 0 ? cursors : " none")
                + (null != button.selectedInput ? " selected by player " + button.selectedInput.playerNumber : ""));
        }

        // Of the scene builders, only BuildGame adds a WorldAtlas, so the menus print no entity
        // lines.
        if (null != WorldAtlas.Instance)
        {
            List<IAtlasItem> entities = new List<IAtlasItem>();
            // BASE is the root of the ETYPE tree, so every registered entity is listed in
            // registration order.
            WorldAtlas.Instance.GetByETYPE(ETYPE.BASE, ref entities);
            foreach (IAtlasItem item in entities)
            {
                Entity e = (Entity)item;
                string text = e.gameObject.name + " " + e.GetEntityType() + " (" + F(e.transform.position.x) + ", " + F(e.transform.position.y) + ")";
                Alive alive = e as Alive;
                if (null != alive)
                {
                    text += " life " + alive.Life;
                }
                Microwave microwave = e as Microwave;
                if (null != microwave && null != microwave.grabbedItem)
                {
                    // The countdown is shown only while it is above zero.
                    text += " holds " + microwave.grabbedItem.gameObject.name + (microwave.explosionCountdown > 0f ? " " + F(microwave.explosionCountdown) + "s" : "");
                }
                // Entities still registered in the atlas but inactive in the hierarchy are marked
                // hidden.
                Out("entity " + text + (e.gameObject.activeInHierarchy ? "" : " (hidden)"));
            }
        }

        foreach (HUDLifeBar bar in All<HUDLifeBar>())
        {
            string shown = "";
            // The search includes inactive images, and each one is listed only if it is itself
            // active. With three life points and PV3 hidden, the line reads "PV1 PV2".
            foreach (Image image in bar.GetComponentsInChildren<Image>(true))
            {
                shown += image.gameObject.activeSelf ? " " + image.gameObject.name : "";
            }
            Out("life bar " + bar.playerType + ":" + (shown.Length > 0 ? shown : " none"));
        }
        foreach (HUDFooter footer in All<HUDFooter>())
        {
            // A null lastTrigger, meaning no trigger has been set, prints as "none".
            Out("footer: " + (footer.GetComponent<Animator>().lastTrigger ?? "none"));
        }
        foreach (BubbleTimerText timer in All<BubbleTimerText>())
        {
            Text text = timer.GetComponentInChildren<Text>();
            // A timer is printed only while its Text is enabled.
            if (null != text && text.enabled)
            {
                Out("timer " + timer.player + ": " + text.text);
            }
        }
    }
}
