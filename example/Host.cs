// Plays the Unity host's part: builds each scene that the scripts load in code, as the scene files
// would hold it, runs the frames, turns typed clicks into button presses and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives one session: the constructor clears the Engine, registers a builder for each scene name
/// and loads Menu; each Run queues a click or extra time, advances frames of FrameTime seconds and
/// then prints the loaded scenes.
/// </summary>
public class Host
{
    /// <summary>
    /// Each frame advances Time.time by this much, so a plain click with FramesPerCommand at 5
    /// moves game time on by 0.25 seconds.
    /// </summary>
    public const float FrameTime = 0.05f;
    public const int FramesPerCommand = 5;

    /// <summary>
    /// The GUID that marks the Game scene's AudioSource, which every m_guidReference points at.
    /// </summary>
    private static readonly Guid gameAudio = new Guid("5f0c6a4e-7d1b-4c2e-9a3f-1b2c3d4e5f60");

    public Host()
    {
        // Reset comes first so that scenes, queued destroys, frame count and clock from an earlier
        // Host do not carry into this one.
        Engine.Reset();
        // Scripts load scenes by these names, and FinishLoads looks each name up in the registered
        // builders, so loading a name not registered here throws KeyNotFoundException.
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Game", BuildGame);
        SceneManager.Register("Tap", BuildTap);
        SceneManager.Register("Senario", BuildSenario);
        SceneManager.Register("EventLibrary", BuildEventLibrary);
        SceneManager.Register("Setting", BuildSetting);
        // LoadScene only queues Menu with frame 0, the count after Reset; the first RunFrame
        // raises it to 1 and builds Menu, and the remaining frames let Awake, OnEnable and Start
        // run before the first screen.
        SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
        Frames(FramesPerCommand);
    }

    /// <summary>
    /// "click NAME [N]" presses the N-th active button named NAME, "click" clicks the screen where no
    /// button is, "wait SECONDS" runs that much game time; then a few frames run and the screen is
    /// returned.
    /// </summary>
    public string Run(string command, int frames = FramesPerCommand)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || (words[0] != "click" && words[0] != "wait"))
        {
            return "commands: click NAME [N] | click | wait SECONDS\n";
        }
        if (words[0] == "wait")
        {
            // Waiting adds frames to the usual count: "wait 1" gives 5 + round(1 / 0.05) = 25
            // frames, 1.25 seconds of game time.
            frames += (int)Math.Round(float.Parse(words[1]) / FrameTime);
        }
        else if (words.Length == 1)
        {
            // Null sets only the mouse-down flag for the next frame, so scripts polling
            // Input.GetMouseButtonDown see a click that presses no button.
            Engine.Click(null);
        }
        else
        {
            Button button = Find<Button>(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
            if (button == null)
            {
                return "no active button " + words[1] + "\n";
            }
            // The press takes effect in the first frame run below, and RunFrame drops it if the
            // button is by then not interactable or its object no longer live.
            Engine.Click(button);
        }
        Frames(frames);
        return Screen();
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.RunFrame(FrameTime);
        }
    }

    /// <summary>
    /// The N-th active object named NAME, in screen order, that has a T.
    /// </summary>
    public T Find<T>(string name, int n = 1) where T : Component
    {
        // A count of 0 or less gives the first match, as 1 does, because Skip with a count below
        // one skips nothing.
        return Active().Where(o => o.name == name).Select(o => o.GetComponent<T>()).Where(c => c != null).Skip(n - 1).FirstOrDefault();
    }

    /// <summary>
    /// The loaded scenes, then each active object's visible state, indented under its parent.
    /// </summary>
    public string Screen()
    {
        StringBuilder screen = new StringBuilder("== scenes: " + string.Join(", ", Loaded().Select(s => s.name)) + "\n");
        foreach (GameObject root in Loaded().SelectMany(s => s.GetRootGameObjects()))
        {
            Print(root, 0, screen);
        }
        return screen.ToString();
    }

    private static void Print(GameObject o, int depth, StringBuilder screen)
    {
        // An object with activeSelf off is left out with its whole subtree, even children whose
        // own activeSelf is on.
        if (!o.activeSelf)
        {
            return;
        }
        List<string> state = new List<string>();
        Text text = o.GetComponent<Text>();
        Image image = o.GetComponent<Image>();
        Button button = o.GetComponent<Button>();
        Slider slider = o.GetComponent<Slider>();
        AudioSource audio = o.GetComponent<AudioSource>();
        if (text != null)
        {
            state.Add("\"" + text.text + "\"");
        }
        if (image != null)
        {
            // Alpha is shown only below 1, e.g. "image none (alpha 0.5)" for a half-faded image
            // with no sprite.
            state.Add("image " + (image.sprite?.name ?? "none") + (image.color.a < 1 ? " (alpha " + image.color.a + ")" : ""));
        }
        if (button != null)
        {
            state.Add(button.interactable ? "[button]" : "[button, disabled]");
        }
        if (slider != null)
        {
            state.Add("gauge " + slider.value + "/" + slider.maxValue);
        }
        if (audio?.played != null)
        {
            state.Add("plays " + audio.played.name + (audio.loop ? " (loop)" : ""));
        }
        // An object with nothing to show prints no line, yet its children still print one level
        // deeper, so a bare Canvas shows only as its children's indentation.
        if (state.Count > 0)
        {
            screen.Append(new string(' ', depth * 2) + o.name + ": " + string.Join(" ", state) + "\n");
        }
        foreach (Transform child in o.transform)
        {
            Print(child.gameObject, depth + 1, screen);
        }
    }

    private static IEnumerable<Scene> Loaded()
    {
        return Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).Where(s => s.isLoaded);
    }

    private static IEnumerable<GameObject> Active()
    {
        return Loaded().SelectMany(s => s.GetRootGameObjects()).SelectMany(Tree);
    }

    private static IEnumerable<GameObject> Tree(GameObject o)
    {
        // Only activeSelf along the path from the root is checked; Loaded has already dropped
        // scenes that are not loaded.
        return o.activeSelf ? o.transform.Cast<Transform>().SelectMany(child => Tree(child.gameObject)).Prepend(o) : Enumerable.Empty<GameObject>();
    }

    private static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject o = new GameObject(name);
        if (parent != null)
        {
            // The constructor already placed the object as a root of the scene being built;
            // SetParent moves it under the parent within that scene.
            o.transform.SetParent(parent, false);
        }
        o.SetActive(active);
        return o;
    }

    private static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        // While a builder runs its scene is not yet loaded, so the component's Awake does not run
        // here; FinishLoads wakes each root after the builder returns, so fields the builders set
        // after Add are in place before Awake.
        return Make(name, parent).AddComponent<T>();
    }

    private static Text Label(string name, string text, Transform parent = null)
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    private static Button Press(string name, Action onClick, Transform parent = null)
    {
        Button button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Sets a [SerializeField] field, as the scene file would.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        // These flags find public fields and private ones declared on the runtime type itself, not
        // private fields of a base class; a name not found gives null and the call throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static GuidReference AudioReference()
    {
        // Each call makes a separate reference to the Game audio GUID; its gameObject stays null
        // until BuildGame has registered that GUID.
        return new GuidReference { guid = gameAudio };
    }

    /// <summary>
    /// Templates that the scripts copy, as prefabs: under an inactive holder, so that only the
    /// copies run.
    /// </summary>
    private static Transform Prefabs()
    {
        // Each call makes a new inactive root in the scene being built, so every builder has its
        // own holder; Instantiate copies become roots of the active scene and keep the template's
        // own activeSelf, so they run.
        return Make("Prefabs", null, false).transform;
    }

    private void BuildMenu()
    {
        MenuManager menu = Add<MenuManager>("MenuManager");
        menu.m_guidReference = AudioReference();
        Label("Title", "Tap Game");
        Press("Start", menu.OnStartClick);
        Press("EventLibrary", menu.OnEventLibrary);
        Press("Setting", menu.OnSetting);
        menu.trialText = Make("TrialText", null, false);
        menu.trialText.AddComponent<Text>().text = "Trial version: level 1 only";
    }

    private void BuildGame()
    {
        Add<Camera>("Main Camera");
        AudioSource audio = Add<AudioSource>("Audio");
        // Setting guid registers this object in GuidComponent's table as soon as Game is built,
        // which is when the references from AudioReference start to resolve.
        audio.gameObject.AddComponent<GuidComponent>().guid = gameAudio;
    }

    private void BuildTap()
    {
        TapManager tap = Add<TapManager>("TapManager");
        tap.m_guidReference = AudioReference();
        tap.span = 1f;
        tap.parentCanvas = Add<Canvas>("Canvas");
        Transform view = tap.parentCanvas.transform;
        Set(tap, "viewUI", view.gameObject);
        Set(tap, "tapBgm", Add<AudioSource>("Bgm"));
        Set(tap, "tapSe", Add<AudioSource>("Se"));
        Set(tap, "background", Add<Image>("Background", view));
        Button character = Press("Character", tap.OnTap, view);
        Set(tap, "characterObject", character.gameObject);
        Set(tap, "characterAnimator", character.gameObject.AddComponent<Animator>());
        Set(tap, "level", Label("Level", "", view));
        Set(tap, "hp", Label("Hp", "", view));
        Set(tap, "gauge", Add<Slider>("Gauge", view));
        Set(tap, "money", Label("Money", "", view));
        Set(tap, "equipmentContent", Make("EquipmentContent", view));
        Press("Back", tap.OnBack, view);

        Transform prefabs = Prefabs();
        Transform box = Make("EquipmentBox", prefabs).transform;
        Add<EquipmentParam>("EquipmentParam", box);
        Add<Image>("Equipment", box);
        foreach (string value in new[] { "LevelValue", "AttackValue", "MoneyValue", "CostValue" })
        {
            Label(value, "", box);
        }
        // Copies of the template start with BuyButton disabled, so Screen prints it as "[button,
        // disabled]" until a script enables it.
        Add<Button>("BuyButton", box).interactable = false;
        Set(tap, "equipmentBox", box.gameObject);
        Text fadeText = Label("FadeText", "", prefabs);
        fadeText.gameObject.AddComponent<FadeText>();
        Set(tap, "fadeText", fadeText);
        ParticleSystem tapEffect = Add<ParticleSystem>("TapEffect", prefabs);
        tapEffect.gameObject.AddComponent<CFX_AutoDestructShuriken>();
        Set(tap, "tapEffect", tapEffect);
    }

    private void BuildSenario()
    {
        SenarioManager senario = Add<SenarioManager>("SenarioManager");
        Set(senario, "senarioBgm", Add<AudioSource>("Bgm"));
        Set(senario, "senarioSe", Add<AudioSource>("Se"));
        Set(senario, "background", Add<Image>("Background"));
        Set(senario, "senarioObject", Make("SenarioObject"));
        Set(senario, "senarioTitle", Label("Title", ""));
        Set(senario, "senarioText", Label("Message", ""));
        Transform prefabs = Prefabs();
        Set(senario, "characterImage", Add<Image>("CharacterImage", prefabs).gameObject);
        Set(senario, "eventImage", Add<Image>("EventImage", prefabs).gameObject);
    }

    private void BuildEventLibrary()
    {
        EventLibraryManager library = Add<EventLibraryManager>("EventLibraryManager");
        library.m_guidReference = AudioReference();
        // Resources.Load returns null when no Resources/Audios/AudioLibrary.json lies beside the
        // build, and the field is then set to null.
        Set(library, "audioLibrary", Resources.Load("Audios/AudioLibrary"));
        Set(library, "senarioContent", Make("SenarioContent"));
        Press("Back", library.OnBack);
        Transform box = Make("SenarioBox", Prefabs()).transform;
        Add<SenarioParam>("SenarioParam", box);
        Label("Title", "", box);
        Label("New", "NEW", box);
        Add<Button>("ClickButton", box);
        Set(library, "senarioBox", box.gameObject);
    }

    private void BuildSetting()
    {
        SettingManager setting = Add<SettingManager>("SettingManager");
        setting.m_guidReference = AudioReference();
        Press("Back", setting.OnBack);
        Press("NewGame", setting.OnNewGame);
    }
}
