// The player's side of the stand-in Unity player: starts a scene through Loading, takes typed commands
// (touches and clicks), runs the frame loop and renders what the screen shows. Used by Program and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game from typed commands and reports each result as a text screen. The constructor
/// resets the scene loader, player prefs, logs, opened URLs, quit count, random seed and time
/// scale. Start and Execute then change the scene or the UI and call Settle, which steps frames
/// until a new scene has started. Commands find live buttons, toggles and HUD controls in two ways:
/// by a field name on any script, read by reflection through SceneKit, or by the end of a transform
/// path. Most commands then run one frame. Screen empties the shared buffers (notes, Debug.Logged,
/// Engine.Exceptions), so each screen shows only what happened since the last one.
/// </summary>
public class HostSession {
    /// <summary>
    /// Fixed seed given to Random.InitState in the constructor, so every session starts from the
    /// same random sequence.
    /// </summary>
    public const int Seed = 20240601;
    /// <summary>
    /// Upper bound on the frames Settle steps. If Loading never hands over, Settle gives up after
    /// this many frames and the screen shows wherever the game stands.
    /// </summary>
    public const int MaxLoadingFrames = 600;
    /// <summary>
    /// Default length of a move or aim gesture. With 0.02 s frames, 25 frames is half a second of
    /// holding.
    /// </summary>
    public const int GestureFrames = 25;

    public const string Help =
@"commands (each prints the screen afterwards):
  press <name>             click a shown button: its field name on a script, its object name, or a path like Card2/TryBtn
  type <text>              set the text of the shown input field
  toggle [<name>] on|off   set a shown toggle
  hero <index> buy|select  in the hero gallery: press the card's TryBtn / SelectBtn
  card <0..2>              pick research card i (level-up / weapon choice)
  move <x> <y> [frames]    hold the move joystick in direction (x,y) for some frames (default 25), then release
  aim <x> <y> [frames]     the same with the aim joystick (aim weapons fire on release)
  fire down|up             press / release the fire button
  key <1|2|3|5>            press a cheat key (1 invincible, 2 +1 level, 3 +5 levels, 5 +2000 score)
  frames <n>               run n frames (0.02 s each)
  wait <seconds>           run the loop for some seconds
  robots                   list the robots: difficulty, level, weapon, place, goal and target
  show                     print the screen
  help                     this list
  quit                     leave (end of input too)";

    /// <summary>
    /// Messages waiting for the next Screen, such as missing-scene redirects, robot lines, opened
    /// URLs and quits. Screen prints them and then clears the list.
    /// </summary>
    readonly List<string> notes = new List<string>();
    /// <summary>
    /// How far into Application.OpenedURLs and Application.QuitCount Screen has already reported,
    /// so each URL and each quit is noted once.
    /// </summary>
    int urlsShown, quitsShown;
    // Every exception the screens reported since the session began (tests).
    public readonly List<Exception> Errors = new List<Exception>();

    /// <summary>
    /// Loading the empty scene name and then clearing Fresh means this first load gives Settle no
    /// reason to step frames.
    /// </summary>
    public HostSession(string playerPrefsPath = null) {
        Engine.SceneLoader = SceneKit.Load;
        SceneKit.MissingScene = null;
        SceneKit.FallbackScene = "MainMenu";
        Engine.LoadScene(string.Empty);
        SceneKit.Fresh = false;
        // The prefs file comes from the constructor argument if one is given. Otherwise it comes
        // from GAME_PLAYERPREFS when that is set and non-empty, and otherwise it is
        // playerprefs.txt. Reload then reads it.
        string env = Environment.GetEnvironmentVariable("GAME_PLAYERPREFS");
        PlayerPrefs.FilePath = playerPrefsPath ?? (string.IsNullOrEmpty(env) ? "playerprefs.txt" : env);
        PlayerPrefs.Reload();
        // These are global engine lists and counters. Clearing them keeps a new session's first
        // screen from showing output left by an earlier session in the same process.
        Debug.Logged.Clear();
        Engine.Exceptions.Clear();
        Application.OpenedURLs.Clear();
        Application.QuitCount = 0;
        UnityEngine.Random.InitState(Seed);
        Time.timeScale = 1f;
    }

    // Starts the game as Unity starts its first scene: the Loading scene loads the tables, then the named scene.
    public string Start(string scene) {
        // The target scene travels through the LoadSceneName pref, so it must be set before
        // Loading is loaded.
        PlayerPrefs.SetString("LoadSceneName", scene);
        Engine.LoadScene("Loading");
        Settle();
        return Screen();
    }

    /// <summary>
    /// Blank input only renders the screen. A usage error from Run is returned at once, with no
    /// Settle and no render. An exception thrown by a command is recorded and logged, then still
    /// falls through to Settle and Screen, where it appears as a log line.
    /// </summary>
    public string Execute(string commandLine) {
        string line = (commandLine ?? string.Empty).Trim();
        // Runs of spaces or tabs collapse, so "press   PlayBtn" splits into ["press", "PlayBtn"].
        string[] args = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (0 == args.Length) {
            return Screen();
        }
        string error;
        try {
            // Only the command word is lowered. Run also receives the trimmed line, so press and
            // type can take text that contains spaces.
            error = Run(args[0].ToLowerInvariant(), args, line);
        }
        catch (Exception e) {
            Engine.Exceptions.Add(e);
            // Because the logged text starts with the type name and message, Screen finds it in
            // Debug.Logged and does not print the exception a second time.
            Debug.LogError(Describe(e));
            error = null;
        }
        if (null != error) {
            return "error: " + error;
        }
        if ("help" == args[0].ToLowerInvariant()) {
            return Help;
        }
        // Any command may start a scene load or ask for a missing scene. Settle handles both
        // before the screen is drawn.
        Settle();
        return Screen();
    }

    // Returns null when done, else a one-line error.
    string Run(string cmd, string[] args, string line) {
        // show, help and quit change nothing here. Execute draws the screen afterwards, or returns
        // the help text.
        switch (cmd) {
        case "show":
        case "help":
        case "quit":
            return null;
        case "press":
            if (2 > args.Length) {
                return "usage: press <name>";
            }
            // Everything after the five letters of "press" is the name, so a name with spaces
            // still works. The length check on args guarantees the line is longer than five
            // characters.
            return Press(FindButtons(line.Substring(5).Trim()), line.Substring(5).Trim());
        case "type": {
            var input = UnityEngine.Object.FindObjectOfType<InputField>();
            if (null == input) {
                return "no input field is shown";
            }
            // The text is everything after the fifth character, so "type  ab" sets " ab" and a
            // bare "type" sets empty text.
            input.text = 5 < line.Length ? line.Substring(5) : string.Empty;
            return null;
        }
        case "toggle":
            return DoToggle(args);
        case "hero":
            return DoHero(args);
        case "card":
            return DoCard(args);
        case "move":
        case "aim":
            return DoJoystick(cmd, args);
        case "fire":
            return DoFire(args);
        case "key":
            return DoKey(args);
        case "robots":
            // The robot lines are only queued here; the Screen call that follows Execute prints
            // them.
            notes.AddRange(ArenaWorld.RobotLines());
            return null;
        case "frames": {
            int n;
            // A negative or non-numeric count is rejected. A count of 0 is accepted and runs no
            // frames.
            if (2 > args.Length || !int.TryParse(args[1], out n) || 0 > n) {
                return "usage: frames <n>";
            }
            Frames(n);
            return null;
        }
        case "wait": {
            float s;
            if (2 > args.Length || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s) || 0 > s) {
                return "usage: wait <seconds>";
            }
            // The 0.001 keeps float error from adding a frame. With a 0.02 s step, 0.1 s gives
            // ceil(4.999) = 5 frames, whereas a quotient a hair above 5 would give 6.
            Frames(Mathf.CeilToInt(s / Time.fixedDeltaTime - 0.001f));
            return null;
        }
        default:
            return "unknown command '" + args[0] + "' (type help)";
        }
    }

    // ---- commands

    string Press(List<Button> candidates, string what) {
        if (0 == candidates.Count) {
            return "no button '" + what + "'";
        }
        foreach (var b in candidates) {
            if (b.gameObject.activeInHierarchy && b.interactable) {
                b.onClick.Invoke();
                Frames(1);
                return null;
            }
        }
        // The error says "disabled" when some candidate is active but none is interactable, and
        // "not shown" when every candidate is inactive.
        return "button '" + what + "' is " + (candidates.Any(b => b.gameObject.activeInHierarchy) ? "disabled" : "not shown");
    }

    /// <summary>
    /// The first pass collects Button fields on live scripts that SceneKit.FindField locates under
    /// the name. The second pass adds buttons whose path matches. Duplicates are skipped, so field
    /// matches come first and a button is listed once.
    /// </summary>
    List<Button> FindButtons(string name) {
        var found = new List<Button>();
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
            var fi = SceneKit.FindField(mb.GetType(), name);
            if (null != fi && typeof(Button).IsAssignableFrom(fi.FieldType)) {
                // A field that holds null on this script instance adds nothing.
                var b = fi.GetValue(mb) as Button;
                if (null != b && !found.Contains(b)) {
                    found.Add(b);
                }
            }
        }
        foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>()) {
            if (PathMatches(b.transform, name) && !found.Contains(b)) {
                found.Add(b);
            }
        }
        return found;
    }

    /// <summary>
    /// With only on or off, the first toggle FindObjectsOfType returns is used. With a name, the
    /// first toggle that matches by path or by field is used. Setting isOn is followed by one
    /// frame.
    /// </summary>
    string DoToggle(string[] args) {
        if (2 > args.Length || 3 < args.Length) {
            return "usage: toggle [<name>] on|off";
        }
        // The state is always the last argument, so "toggle on" and "toggle X on" both parse.
        string state = args[args.Length - 1].ToLowerInvariant();
        if ("on" != state && "off" != state) {
            return "usage: toggle [<name>] on|off";
        }
        Toggle target = null;
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Toggle>()) {
            if (2 == args.Length || PathMatches(t.transform, args[1]) || IsField(t, args[1])) {
                target = t;
                break;
            }
        }
        if (null == target) {
            return 2 == args.Length ? "no toggle is shown" : "no toggle '" + args[1] + "' is shown";
        }
        target.isOn = "on" == state;
        Frames(1);
        return null;
    }

    string DoHero(string[] args) {
        int index;
        // buy and select are compared case-sensitively, unlike the command word.
        if (3 != args.Length || !int.TryParse(args[1], out index) || ("buy" != args[2] && "select" != args[2])) {
            return "usage: hero <index> buy|select";
        }
        var heros = UnityEngine.Object.FindObjectOfType<UIPanel_Heros>();
        if (null == heros) {
            return "the hero gallery is not open (press SkinBtn)";
        }
        // The card buttons come from the gallery's heroElems field through SceneKit.Get. The index
        // must lie inside that array.
        var elems = SceneKit.Get(heros, "heroElems") as UIPanel_Heros.THeroElems[];
        if (null == elems || 0 > index || elems.Length <= index) {
            return "no hero card " + index;
        }
        Button b = "buy" == args[2] ? elems[index].TryBtn : elems[index].SelectBtn;
        // A null button becomes an empty candidate list, so Press reports, for example, "no button
        // 'Card2/TryBtn'".
        return Press(null == b ? new List<Button>() : new List<Button> { b }, "Card" + index + "/" + ("buy" == args[2] ? "TryBtn" : "SelectBtn"));
    }

    string DoCard(string[] args) {
        int index;
        if (2 != args.Length || !int.TryParse(args[1], out index) || 0 > index || 2 < index) {
            return "usage: card <0..2>";
        }
        var region = UnityEngine.Object.FindObjectOfType<HUDResearchRegions>();
        // The index is also checked against hudList's length, so a region with fewer cards rejects
        // higher indices.
        if (null == region || null == region.hudList || region.hudList.Length <= index) {
            return "no research cards are shown";
        }
        Button b = region.hudList[index].Btn;
        return Press(null == b ? new List<Button>() : new List<Button> { b }, "research card " + index);
    }

    /// <summary>
    /// Plays a drag: onMoveStart, then on each frame onMove with the same direction followed by one
    /// engine step, then onMoveEnd and one more frame. The direction is passed as given, not
    /// normalized. A frame count of 0 gives only the start and the end.
    /// </summary>
    string DoJoystick(string cmd, string[] args) {
        float x, y;
        int frames = GestureFrames;
        if (3 > args.Length || 4 < args.Length || !TryFloat(args[1], out x) || !TryFloat(args[2], out y)
            || (4 == args.Length && (!int.TryParse(args[3], out frames) || 0 > frames))) {
            return "usage: " + cmd + " <x> <y> [frames]";
        }
        // "aim" drives the field etcJoyRotate.
        var joy = HUDField("move" == cmd ? "etcJoyMove" : "etcJoyRotate") as ETCJoystick;
        if (null == joy || !joy.gameObject.activeInHierarchy) {
            return "the " + cmd + " joystick is not shown";
        }
        joy.onMoveStart.Invoke();
        var dir = new Vector2(x, y);
        // The gesture stops early once a missing scene is flagged, leaving the redirect to Settle.
        // onMove is skipped on frames where the joystick's object is inactive.
        for (int i = 0; i < frames && null == SceneKit.MissingScene; i++) {
            if (null != joy && joy.gameObject.activeInHierarchy) {
                joy.onMove.Invoke(dir);
            }
            Engine.Step();
        }
        if (null != joy) {
            joy.onMoveEnd.Invoke();
        }
        Frames(1);
        return null;
    }

    string DoFire(string[] args) {
        if (2 != args.Length || ("down" != args[1] && "up" != args[1])) {
            return "usage: fire down|up";
        }
        var btn = HUDField("etcJoyBtnFire") as ETCButton;
        if (null == btn || !btn.gameObject.activeInHierarchy) {
            return "the fire button is not shown";
        }
        // Only one edge is sent. A hold is fire down, frames n, fire up.
        if ("down" == args[1]) {
            btn.onDown.Invoke();
        }
        else {
            btn.onUp.Invoke();
        }
        Frames(1);
        return null;
    }

    string DoKey(string[] args) {
        if (2 != args.Length) {
            return "usage: key <1|2|3|5>";
        }
        KeyCode key;
        switch (args[1]) {
        case "1": key = KeyCode.Alpha1; break;
        case "2": key = KeyCode.Alpha2; break;
        case "3": key = KeyCode.Alpha3; break;
        case "5": key = KeyCode.Alpha5; break;
        default: return "usage: key <1|2|3|5>";
        }
        // One frame runs after the press so the cheat can take effect before the screen is drawn.
        Input.PressKey(key);
        Frames(1);
        return null;
    }

    /// <summary>
    /// Returns null when no HUDJoysticksRegion is live, which callers report as the control not
    /// being shown.
    /// </summary>
    object HUDField(string field) {
        var region = UnityEngine.Object.FindObjectOfType<HUDJoysticksRegion>();
        return null == region ? null : SceneKit.Get(region, field);
    }

    // ---- the loop

    public void Frames(int n) {
        // Stops as soon as a missing scene is flagged, so n is an upper bound and the fallback
        // load is left to Settle.
        for (int i = 0; i < n && null == SceneKit.MissingScene; i++) {
            Engine.Step();
        }
    }

    // Runs through the Loading scene, gives a newly built scene its first frame (Start), and returns to the
    // previous scene when one was asked for that has no builder.
    void Settle() {
        // Each pass first sends a missing scene to FallbackScene and adds a note. It returns once
        // the active scene is neither fresh nor Loading. Otherwise it clears Fresh and steps. A
        // newly built scene therefore gets one step, its Start, unless that step loads yet another
        // scene. Loading is stepped until it switches away.
        for (int i = 0; i < MaxLoadingFrames; i++) {
            if (null != SceneKit.MissingScene) {
                notes.Add("scene '" + SceneKit.MissingScene + "' does not exist; back to " + SceneKit.FallbackScene);
                SceneKit.MissingScene = null;
                Engine.LoadScene(SceneKit.FallbackScene);
            }
            if (!SceneKit.Fresh && "Loading" != Engine.ActiveSceneName) {
                return;
            }
            SceneKit.Fresh = false;
            Engine.Step();
        }
    }

    // ---- reading state (tests)

    public T Find<T>() where T : Component {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public IEnumerable<string> Texts() {
        // ToList takes the texts now rather than when the caller enumerates, and a null text reads
        // as an empty string.
        return UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.text ?? string.Empty).ToList();
    }

    // An object by name or path suffix (Card2/TryBtn): active objects first, then the scene's built objects.
    public GameObject FindGameObject(string name) {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
            if (PathMatches(t, name)) {
                return t.gameObject;
            }
        }
        // Built can include objects that the first search does not return. Null entries are
        // skipped.
        foreach (var go in SceneKit.Built) {
            if (null != go && PathMatches(go.transform, name)) {
                return go;
            }
        }
        return null;
    }

    // ---- the screen

    public string Screen() {
        var sb = new StringBuilder();
        sb.Append("== ").Append(Engine.ActiveSceneName).Append(" ==").Append('\n');
        ScreenView.Render(sb);
        // Advancing urlsShown past each URL notes it exactly once, even across several screens.
        for (; urlsShown < Application.OpenedURLs.Count; urlsShown++) {
            notes.Add("opened " + Application.OpenedURLs[urlsShown]);
        }
        // Several quits since the last screen still produce a single note.
        if (quitsShown < Application.QuitCount) {
            quitsShown = Application.QuitCount;
            notes.Add("the game quit (Application.Quit)");
        }
        foreach (string n in notes) {
            sb.Append("note: ").Append(n).Append('\n');
        }
        notes.Clear();
        foreach (string l in Debug.Logged) {
            sb.Append("log: ").Append(l).Append('\n');
        }
        // Exceptions are logged as errors by the engine; list only those that were not.
        foreach (Exception e in Engine.Exceptions) {
            string head = e.GetType().Name + ": " + e.Message;
            // An exception counts as already shown when any log line contains its "Type: message"
            // head, as Describe's output does.
            if (!Debug.Logged.Any(l => l.Contains(head))) {
                sb.Append("exception: ").Append(Describe(e)).Append('\n');
            }
        }
        Debug.Logged.Clear();
        // Exceptions move to Errors before the buffer is cleared, so tests can still inspect them
        // after the screen has consumed them.
        Errors.AddRange(Engine.Exceptions);
        Engine.Exceptions.Clear();
        return sb.ToString().TrimEnd('\n');
    }

    static string Describe(Exception ex) {
        // One level of TargetInvocationException, as wrapped by reflective calls, is unwrapped so
        // the real exception type and message are shown.
        if (null != ex.InnerException && ex is System.Reflection.TargetInvocationException) {
            ex = ex.InnerException;
        }
        // Only the first non-empty stack-trace line is kept, and it is appended in parentheses
        // when present.
        string where = (ex.StackTrace ?? string.Empty).Split('\n').Select(s => s.Trim()).FirstOrDefault(s => 0 < s.Length) ?? string.Empty;
        return ex.GetType().Name + ": " + ex.Message + (0 < where.Length ? " (" + where + ")" : string.Empty);
    }

    // ---- names and paths

    public static string PathOf(Transform t) {
        var names = new List<string>();
        // Names are gathered from the leaf up to the root and then reversed, so TryBtn under Card2
        // under Gallery gives "Gallery/Card2/TryBtn".
        for (; null != t; t = t.parent) {
            names.Add(t.gameObject.name);
        }
        names.Reverse();
        return string.Join("/", names);
    }

    static bool PathMatches(Transform t, string name) {
        string path = PathOf(t);
        // The leading "/" makes the suffix match whole names, ignoring case: "TryBtn" matches
        // ".../Card2/TryBtn" but not ".../MyTryBtn".
        return string.Equals(path, name, StringComparison.OrdinalIgnoreCase)
            || path.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase);
    }

    static bool IsField(Component c, string name) {
        foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
            var fi = SceneKit.FindField(mb.GetType(), name);
            // True only when some live script's field of that name holds this very component, not
            // just one of the same type.
            if (null != fi && fi.FieldType.IsInstanceOfType(c) && ReferenceEquals(fi.GetValue(mb), c)) {
                return true;
            }
        }
        return false;
    }

    static bool TryFloat(string s, out float v) {
        // Uses the invariant culture so "0.5" parses the same whatever the system locale.
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    }
}
