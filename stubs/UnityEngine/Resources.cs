// Stand-in for the engine's resource loading. A prefab is a plain text file,
// Assets/Resources/<path>.prefab, one line an object:
//     Components, Comma, Separated            (first line: the root; may be empty)
//     Child/Grandchild: Components            (the others, by path; a leading '!' starts it inactive)
//     Child: Button | onClick=Type.Method      (a click listener set in the editor: a public
//                                               parameterless method of a component in the prefab)
//     Child: Card | _field=Other/Path          (a reference set in the editor; "." is the root)
// Components are named by type name. Sounds and sprites are art: a blank one stands in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        static Object Load(string path, Type type)
        {
            if (type == typeof(AudioClip)) return new AudioClip { name = path };
            if (type == typeof(Sprite)) return new Sprite { name = path };
            if (type == typeof(Texture2D)) return new Texture2D(0, 0) { name = path };
            if (!_prefabs.TryGetValue(path, out var template))
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ".prefab");
                template = File.Exists(file) ? Prefab.Parse(Path.GetFileName(path), File.ReadAllLines(file)) : null;
                _prefabs[path] = template;
            }
            return template;
        }
    }

    internal sealed class Prefab
    {
        readonly List<(string path, bool active, string[] types)> _entries = new List<(string, bool, string[])>();
        readonly List<(string path, string key, string value)> _settings = new List<(string, string, string)>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static GameObject Parse(string name, IEnumerable<string> lines)
        {
            var prefab = new Prefab();
            bool root = true;
            foreach (var raw in lines)
            {
                string line = raw.Trim();
                if (line.StartsWith("#") || (line.Length == 0 && !root)) continue;
                int bar = line.IndexOf('|');
                string listener = bar < 0 ? null : line.Substring(bar + 1).Trim();
                if (bar >= 0) line = line.Substring(0, bar).Trim();
                string path = "", types = line;
                int colon = line.IndexOf(':');
                if (!root || colon >= 0)
                {
                    path = colon < 0 ? line : line.Substring(0, colon).Trim();
                    types = colon < 0 ? "" : line.Substring(colon + 1);
                }
                bool active = !path.StartsWith("!");
                if (listener != null)
                    foreach (var setting in listener.Split(',').Select(x => x.Split('=')))
                        prefab._settings.Add((path.TrimStart('!'), setting[0].Trim(), setting[1].Trim()));
                prefab._entries.Add((path.TrimStart('!'), active, types.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToArray()));
                root = false;
            }
            return new GameObject(name, true) { prefab = prefab };
        }

        static Type FindType(string name)
        {
            if (!_types.TryGetValue(name, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
                _types[name] = type ?? throw new InvalidOperationException("Prefab component type not found: " + name);
            }
            return type;
        }

        /// <summary>Builds a new object from the prefab, wires its serialized references, then wakes it.</summary>
        internal GameObject Build(string name, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var added = new List<Component>();
            Engine.BeginBuild();
            var root = new GameObject(name);
            try
            {
                foreach (var (path, active, types) in _entries)
                {
                    var go = root;
                    foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var child = go.transform.Find(part);
                        if (child == null)
                        {
                            child = new GameObject(part).transform;
                            child.SetParent(go.transform, false);
                        }
                        go = child.gameObject;
                    }
                    if (!active) go.SetActive(false);
                    foreach (var t in types) added.Add(go.AddComponent(FindType(t)));
                }
                foreach (var (path, key, value) in _settings.Where(x => x.key != "onClick")) SetReference(root, path, key, value);
                foreach (var c in added.ToArray()) Wire(c, added, 0);
                foreach (var (path, key, value) in _settings.Where(x => x.key == "onClick")) AddClickListener(root, path, value);
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally
            {
                Engine.EndBuild(added);
            }
            return root;
        }

        /// <summary>
        /// Fills every empty public or SerializeField field in the component's own types. A Sprite
        /// field gets a blank sprite named after the field. A GameObject field or a concrete
        /// Component field gets a descendant of that name, or else a new child of that name that is
        /// wired in turn, up to three levels deep. Unity never creates objects for unassigned
        /// references and leaves them null, so code relying on these made-up objects behaves
        /// differently there.
        /// </summary>
        static void Wire(Component c, List<Component> added, int depth)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(c) as Object != null)
                        continue;
                    if (f.FieldType == typeof(Sprite))
                    {
                        f.SetValue(c, new Sprite { name = f.Name });
                        continue;
                    }
                    bool isObject = f.FieldType == typeof(GameObject);
                    if (!isObject && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) continue;
                    var existing = Descendants(c.transform).FirstOrDefault(x => x.name == f.Name && (isObject || x.gameObject.GetComponent(f.FieldType) != null));
                    if (existing == null)
                    {
                        if (depth >= 3) continue;
                        var go = new GameObject(f.Name);
                        go.transform.SetParent(c.transform, false);
                        existing = go.transform;
                        if (!isObject)
                        {
                            var made = go.AddComponent(f.FieldType);
                            if (made != go.transform) added.Add(made);
                            Wire(made, added, depth + 1);
                        }
                    }
                    f.SetValue(c, isObject ? existing.gameObject : (object)existing.gameObject.GetComponent(f.FieldType));
                }
        }

        static GameObject At(GameObject root, string path)
        {
            return path.Length == 0 || path == "." ? root : root.transform.Find(path).gameObject;
        }

        static void SetReference(GameObject root, string path, string field, string target)
        {
            foreach (var c in At(root, path).components)
            {
                var f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                var go = At(root, target);
                f.SetValue(c, f.FieldType == typeof(GameObject) ? go : (object)go.GetComponent(f.FieldType));
            }
        }

        static void AddClickListener(GameObject root, string path, string target)
        {
            var button = At(root, path).GetComponent<UI.Button>();
            int dot = target.LastIndexOf('.');
            var component = root.GetComponentsInChildren<Component>(true).First(c => c.GetType().Name == target.Substring(0, dot));
            var method = component.GetType().GetMethod(target.Substring(dot + 1), Type.EmptyTypes);
            button.onClick.AddListener((Events.UnityAction)Delegate.CreateDelegate(typeof(Events.UnityAction), component, method));
        }

        static IEnumerable<Transform> Descendants(Transform t)
        {
            foreach (Transform child in t)
            {
                yield return child;
                foreach (var d in Descendants(child)) yield return d;
            }
        }

        /// <summary>The same layout as a live object: its hierarchy and component types.</summary>
        static Prefab Describe(GameObject go)
        {
            var prefab = new Prefab();
            void Add(Transform t, string path)
            {
                prefab._entries.Add((path, t.gameObject.activeSelf, t.gameObject.components.Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToArray()));
                foreach (Transform child in t) Add(child, (path.Length == 0 ? "" : path + "/") + child.name);
            }
            Add(go.transform, "");
            return prefab;
        }

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            // Anything other than a GameObject or Component is refused here, while Unity's
            // Instantiate also clones other Object types such as ScriptableObjects.
            if (go == null) throw new ArgumentException("Only objects and components can be instantiated");
            // A live object is copied by layout only: the clone gets new components with default
            // field values, plus whatever Wire creates. Unity's Instantiate copies serialized
            // field values and references from the original.
            var made = (go.prefab ?? Describe(go)).Build(go.name + "(Clone)", parent, position, rotation);
            if (original is GameObject) return made as T;
            return made.GetComponent(original.GetType()) as T;
        }
    }

    internal static class Prefabs
    {
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            return Prefab.Instantiate(original, parent, position, rotation);
        }
    }
}
