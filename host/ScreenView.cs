// Renders what the screen shows: active texts, buttons, toggles, input fields, sliders, images and joysticks,
// grouped under the panel (nearest object carrying a game script) and, inside a panel, by its first-level child
// (or list item, for children of a ScrollRect).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Render walks every active Transform, describes those that show something, and files each one
/// under its panel. Within a panel it files the item under a row keyed by the first level below the
/// panel, or the first two when that level is a ScrollRect.
/// </summary>
public static class ScreenView {
    /// <summary>
    /// Key is the slash-joined names of the key levels ("" for the panel itself). Items keep the
    /// order in which the objects were found.
    /// </summary>
    class Row {
        public string Key;
        public readonly List<string> Items = new List<string>();
    }

    /// <summary>
    /// Header is the panel's path plus its owner. Buttons collects only the buttons that are
    /// themselves a row's key object.
    /// </summary>
    class Group {
        public string Header;
        public readonly List<Row> Rows = new List<Row>();
        public readonly List<string> Buttons = new List<string>();
    }

    /// <summary>
    /// A "game script" is a MonoBehaviour from this assembly. Components from other assemblies,
    /// such as UnityEngine.UI, do not make an object a panel.
    /// </summary>
    static readonly System.Reflection.Assembly GameAssembly = typeof(UIPanel_MainMenu).Assembly;

    public static void Render(StringBuilder sb) {
        RenderCamera(sb);
        var groups = new List<Group>();
        var byPanel = new Dictionary<Transform, Group>();
        // FindObjectsOfType without arguments skips inactive objects, so hidden panels such as
        // Panel_Heros produce nothing.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
            GameObject go = t.gameObject;
            bool isButton;
            string value = Describe(go, out isButton);
            if (null == value) {
                continue;
            }
            Transform panel = PanelOf(t);
            Group group;
            if (!byPanel.TryGetValue(panel, out group)) {
                group = new Group { Header = HostSession.PathOf(panel) + Owner(panel) };
                byPanel[panel] = group;
                groups.Add(group);
            }
            List<Transform> rel = RelativePath(panel, t);
            // For example, an object that is the panel itself gets 0. HeroView/Card0/Name under a
            // ScrollRect gets 2, keyed "HeroView/Card0". Panel_Locked/ArenaDescr gets 1, keyed
            // "Panel_Locked".
            int keyLen = 0 == rel.Count ? 0 : (1 < rel.Count && null != rel[0].GetComponent<ScrollRect>() ? 2 : 1);
            bool isRow = rel.Count == keyLen;
            // A button that is the panel itself (keyLen 0) or sits deeper than the key stays in a
            // row.
            if (isButton && isRow && 0 < keyLen) {
                group.Buttons.Add(value);
                continue;
            }
            string key = string.Join("/", rel.Take(keyLen).Select(x => x.gameObject.name));
            Row row = group.Rows.FirstOrDefault(r => r.Key == key);
            if (null == row) {
                row = new Row { Key = key };
                group.Rows.Add(row);
            }
            // Deeper children get a "name=" prefix. Values that already name themselves, starting
            // with "[", "(" or "<", do not. A text that happens to begin with "(" or "<" also
            // loses its name.
            row.Items.Add(isRow || isButton || value.StartsWith("(") || value.StartsWith("<") ? value : go.name + "=" + value);
        }

        foreach (var g in groups) {
            // A panel with only its own row and no buttons is printed on one line, as "Header:
            // items".
            if (0 == g.Buttons.Count && 1 == g.Rows.Count && "" == g.Rows[0].Key) {
                sb.Append(g.Header).Append(": ").Append(string.Join("  ", g.Rows[0].Items)).Append('\n');
                continue;
            }
            sb.Append(g.Header).Append('\n');
            foreach (var r in g.Rows) {
                sb.Append("  ");
                if (0 < r.Key.Length) {
                    sb.Append(r.Key).Append(": ");
                }
                sb.Append(string.Join("  ", r.Items)).Append('\n');
            }
            if (0 < g.Buttons.Count) {
                sb.Append("  buttons: ").Append(string.Join(" ", g.Buttons)).Append('\n');
            }
        }
    }

    // The game camera (it follows the player): where it looks on the ground, its size, gray after a death.
    static void RenderCamera(StringBuilder sb) {
        Camera cam = Camera.main;
        // Any camera without SmoothFollow2D, and a missing main camera, print nothing.
        if (null == cam || null == cam.GetComponent<SmoothFollow2D>()) {
            return;
        }
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        Vector3 at = cam.transform.position;
        Grayscale gray = cam.GetComponent<Grayscale>();
        // "0.##" drops trailing zeros, so a size of 6 prints as "6" and 6.5 as "6.5".
        sb.Append(cam.gameObject.name).Append(": x=").Append(at.x.ToString("0.##", inv))
            .Append(" z=").Append(at.z.ToString("0.##", inv)).Append(" size=").Append(cam.orthographicSize.ToString("0.##", inv))
            .Append(null != gray && gray.enabled ? " (gray)" : "").Append('\n');
    }

    // What one object shows, or null. Buttons: [Name], toggles: Name:on/off, input fields: Name="text",
    // texts: the text (+ "(red)" when red), joysticks/fire button: <Name>, slot rows (ammo clips): n/m lit (the slots
    // not grayed), images showing a sprite: its name, marker images: (Name).
    static string Describe(GameObject go, out bool isButton) {
        // All parts found on one object are joined with spaces. For example, a Button with its own
        // Text might give "[BtnPlay] Play".
        isButton = false;
        var parts = new List<string>();
        var button = go.GetComponent<Button>();
        if (null != button) {
            isButton = true;
            parts.Add("[" + go.name + (button.interactable ? "" : " (disabled)") + "]");
        }
        var toggle = go.GetComponent<Toggle>();
        if (null != toggle) {
            parts.Add("toggle:" + (toggle.isOn ? "on" : "off"));
        }
        var input = go.GetComponent<InputField>();
        if (null != input) {
            parts.Add("input \"" + Clean(input.text) + "\"");
        }
        var slider = go.GetComponent<Slider>();
        if (null != slider) {
            parts.Add(slider.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        }
        var text = go.GetComponent<Text>();
        // Disabled texts are skipped. "(red)" needs an exact match with Color.red.
        if (null != text && text.enabled) {
            parts.Add(Quote(Clean(text.text)) + (text.color == Color.red ? " (red)" : ""));
        }
        if (null != go.GetComponent<ETCJoystick>() || null != go.GetComponent<ETCButton>()) {
            parts.Add("<" + go.name + ">");
        }
        if (null != go.GetComponent<ScreenSlots>()) {
            // GetComponentsInChildren includes the object's own Image. A slot is lit unless its
            // colour is exactly gray, so 3 non-gray images out of 5 give "3/5 lit".
            Image[] slots = go.GetComponentsInChildren<Image>();
            parts.Add(slots.Count(i => Color.gray != i.color) + "/" + slots.Length + " lit");
        }
        // Images are described only when nothing else on the object was. A plain image gets the
        // "(Name)" marker only without ScreenQuiet and without a game script.
        if (0 == parts.Count) {
            var image = go.GetComponent<Image>();
            if (null != image && image.enabled && null != image.overrideSprite) {
                parts.Add(Quote(Clean(image.overrideSprite.name)));
            }
            else if (null != image && image.enabled && null == go.GetComponent<ScreenQuiet>() && !HasGameScript(go)) {
                parts.Add("(" + go.name + ")");
            }
        }
        if (0 == parts.Count) {
            return null;
        }
        return string.Join(" ", parts);
    }

    /// <summary>
    /// The object itself can be its own panel. With no game script anywhere above it, the topmost
    /// ancestor is used.
    /// </summary>
    static Transform PanelOf(Transform t) {
        Transform root = t;
        for (Transform p = t; null != p; p = p.parent) {
            if (HasGameScript(p.gameObject)) {
                return p;
            }
            root = p;
        }
        return root;
    }

    // Whose soldier a panel rides on (the health bar and ammo clips over each pawn).
    static string Owner(Transform t) {
        // GetComponentInParent also checks the panel itself. A pawn without a controller or player
        // name adds nothing.
        AAgent pawn = t.GetComponentInParent<AAgent>();
        return null == pawn || null == pawn.Controller || string.IsNullOrEmpty(pawn.Controller.PlayerName) ? "" : " (" + pawn.Controller.PlayerName + ")";
    }

    static bool HasGameScript(GameObject go) {
        // The null check skips empty component entries, such as those a missing script leaves.
        return go.GetComponents<MonoBehaviour>().Any(c => null != c && c.GetType().Assembly == GameAssembly);
    }

    /// <summary>
    /// The path runs from just below the panel down to t, inclusive. It is empty when t is the
    /// panel.
    /// </summary>
    static List<Transform> RelativePath(Transform panel, Transform t) {
        var rel = new List<Transform>();
        for (Transform p = t; null != p && p != panel; p = p.parent) {
            rel.Add(p);
        }
        rel.Reverse();
        return rel;
    }

    /// <summary>
    /// Null becomes empty, and line breaks become " / " so every item stays on one output line.
    /// </summary>
    static string Clean(string s) {
        return (s ?? string.Empty).Replace("\r", "").Replace("\n", " / ");
    }

    static string Quote(string s) {
        // Empty values, and values with spaces or "=", are quoted so that the double-space
        // separators and "name=value" items remain readable. For example, Play Now becomes "Play
        // Now".
        return (0 == s.Length || s.Contains(" ") || s.Contains("=")) ? "\"" + s + "\"" : s;
    }
}
