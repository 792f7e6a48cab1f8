using System;
using System.Collections.Generic;
using System.Text;
using Prime31;
using UnityEngine;

/// <summary>
/// Does what the engine's player did with the game's scene: creates the root objects from their
/// prefabs in Resources/Scene, links them as the scene linked them, runs frames, feeds taps to
/// buttons and prints what the screen shows. It holds no game logic.
/// </summary>
public static class HostScene
{
    public const float FrameTime = 1f / 30f;

    public static Game Game { get; private set; }

    /// <summary>
    /// Builds the scene as a new start of the app does: the engine, the platform's listeners and the
    /// game's cached settings and level elements start afresh. The input manager comes first: views
    /// look it up from their Awake on.
    /// </summary>
    public static Game Load()
    {
        EngineLoop.Reset();
        ActivityManager.Reset();
        GameSettings.ResetSettings();
        GameElementDatabase.ResetDatabase();
        Spawn("ControllerInputManager");
        Spawn("UI Root");
        GameMenu menu = Spawn("GameMenu").GetComponent<GameMenu>();
        GameCamera camera = Spawn("GameCamera").GetComponent<GameCamera>();
        GameStartEnvironment environment = Spawn("StartEnvironment").GetComponent<GameStartEnvironment>();
        Game = Spawn("Game").GetComponent<Game>();
        Game.gameMenu = menu;
        Game.gameCamera = camera;
        Game.startEnvironment = environment;
        return Game;
    }

    public static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.RunFrame(FrameTime);
        }
    }

    /// <summary>
    /// Sends OnClick to the active object of that name in the top view, as the UI camera's tap
    /// would: the notification, overlay and main views in that order, but only those whose UI
    /// camera the menu leaves on, so an open overlay takes the taps of the main view under it.
    /// "NAME N" taps the Nth of several buttons of that name (list items), counted from 1.
    /// </summary>
    public static bool Press(string name)
    {
        int index;
        int space = name.LastIndexOf(' ');
        if (space < 0 || !int.TryParse(name.Substring(space + 1), out index))
        {
            index = 1;
        }
        else
        {
            name = name.Substring(0, space);
        }
        foreach (ViewDirector director in Directors())
        {
            View view = director.ActiveView;
            if (view == null || !view.gameObject.activeInHierarchy || !director.UICamera.enabled)
            {
                continue;
            }
            foreach (UIButton button in view.GetComponentsInChildren<UIButton>())
            {
                if (button.gameObject.name == name && --index == 0)
                {
                    button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The typed command "pad": plugs a pad in; "pad Up" (Down, Left, Right) pushes its stick and
    /// "pad Action1" (to Action4) presses that button, for the next frame.
    /// </summary>
    public static void Pad(string input)
    {
        switch (input)
        {
            case null:
                Input.AttachJoystick("Pad");
                break;
            case "Up":
            case "Down":
                Input.MoveAxis("Vertical", input == "Up" ? 1f : -1f);
                break;
            case "Left":
            case "Right":
                Input.MoveAxis("Horizontal", input == "Right" ? 1f : -1f);
                break;
            default:
                Input.TapKey(KeyCode.JoystickButton0 + int.Parse(input.Substring("Action".Length)) - 1);
                break;
        }
    }

    /// <summary>
    /// The renderer's stand-in: the game state, each director's top view with the text of its
    /// active labels and the button a pad has selected (it blinks), and the player's currencies;
    /// then what the platform shows: the scheduled notifications and the web view's address.
    /// </summary>
    public static string Screen()
    {
        var text = new StringBuilder();
        text.AppendLine("state: " + Game.CurrentState);
        foreach (ViewDirector director in Directors())
        {
            View view = director.ActiveView;
            text.Append(director.name + ": ");
            if (view == null)
            {
                text.AppendLine("-");
                continue;
            }
            text.AppendLine(view.GetType().Name);
            foreach (UILabel label in view.GetComponentsInChildren<UILabel>())
            {
                if (!string.IsNullOrEmpty(label.text))
                {
                    text.AppendLine("  " + label.gameObject.name + ": " + label.text.Replace("\n", " "));
                }
            }
            foreach (AbstractGroup group in view.GetComponentsInChildren<AbstractGroup>())
            {
                if (group.IsInGroup && group.LastSelected != null)
                {
                    text.AppendLine("  selected: " + group.LastSelected.name);
                }
            }
        }
        CurrencyManager currency = Game.Director.UserSettings.Currency;
        text.AppendLine("coins: " + currency.Coins + "  diamonds: " + currency.Diamonds);
        foreach (KeyValuePair<string, LocalNotificationManager.Notification> notification in LocalNotificationManager.Scheduled)
        {
            text.AppendLine("notification " + notification.Key + ": " + notification.Value.AlertBody);
        }
        if (EtceteraAndroid.ShownWebViews.Count > 0)
        {
            text.AppendLine("web view: " + EtceteraAndroid.ShownWebViews[EtceteraAndroid.ShownWebViews.Count - 1]);
        }
        return text.ToString();
    }

    static IEnumerable<ViewDirector> Directors()
    {
        yield return Game.GameMenu.Notification;
        yield return Game.GameMenu.OverlayViews;
        yield return Game.GameMenu.MainViews;
    }

    static GameObject Spawn(string name)
    {
        GameObject prefab = Resources.Load<GameObject>("Scene/" + name);
        if (prefab == null)
        {
            throw new InvalidOperationException("Resources/Scene/" + name + ".json is missing");
        }
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
        instance.name = name;
        return instance;
    }
}
