// Stand-in for UnityEngine (Unity engine core): the asset types Material, Texture, Texture2D, Sprite, AudioClip,
// TextAsset, and Resources (text files; art is absent and a sprite loads as a blank one named by its path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
    public class Material : Object {
        public Color color = Color.white;

        public Material() { name = "Material"; }

        public Material(Material source) {
            name = source.name;
            color = source.color;
        }

        // Shader inputs: nothing is drawn, so they are not kept.
        public void SetTexture(string propertyName, Texture texture) { }
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object {
        private readonly byte[] data;

        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public byte[] bytes { get { return data; } }

        public string text {
            get {
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public override string ToString() { return text; }
    }

    public static class Resources {
        // Folders searched in order for "<root>/<path>.*".
        public static List<string> Roots = DefaultRoots();

        private static List<string> DefaultRoots() {
            List<string> roots = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
            string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
            if (!string.IsNullOrEmpty(env)) roots.Add(env);
            return roots;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Text assets are files; the game's art (sprites) is absent and a blank sprite named by its path stands in;
        // anything else (prefabs) is absent and gives null.
        public static Object Load(string path, Type systemTypeInstance) {
            if (typeof(Sprite) == systemTypeInstance) {
                return new Sprite { name = path };
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string root in Roots) {
                string full = Path.Combine(root, path);
                string dir = Path.GetDirectoryName(full);
                if (!Directory.Exists(dir)) continue;
                foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) {
                    if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full) || file.EndsWith(".meta")) continue;
                    TextAsset asset = new TextAsset(File.ReadAllBytes(file));
                    asset.name = Path.GetFileName(full);
                    return asset;
                }
            }
            return null;
        }
    }
}
