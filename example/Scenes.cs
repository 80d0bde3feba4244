// Scene 0 and scene 1 as the Unity editor would hold them: objects, components, field values and
// button wiring, each object configured before it is activated. Menus are prefabs that the menu
// machine copies; their buttons are wired on every copy by Wiring.
using System;
using System.Collections.Generic;
using System.Reflection;
using CymeRo;
using CymeRo.System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xsolla.Demo;
using Xsolla.Login;

namespace Example
{
    /// <summary>Wires a menu copy's buttons when it wakes, as the editor's saved listeners would.</summary>
    public class Wiring : MonoBehaviour
    {
        /// <summary>
        /// Shared by every copy. For each root key it holds the button paths under that root and
        /// the action each one runs with the copy's root. StartGame clears it, and Root replaces a
        /// key's list.
        /// </summary>
        public static Dictionary<string, List<KeyValuePair<string, Action<GameObject>>>> wires = new Dictionary<string, List<KeyValuePair<string, Action<GameObject>>>>();
        /// <summary>
        /// The root's name, which selects this root's list in wires.
        /// </summary>
        public string key;

        /// <summary>
        /// Runs when a copy or a scene root first becomes active. Each registered path is found
        /// under this object, and its action is added with this object as the argument, on the
        /// Button if there is one and on the SimpleButton otherwise.
        /// </summary>
        private void Awake()
        {
            foreach (KeyValuePair<string, Action<GameObject>> wire in wires[key])
            {
                GameObject button = Scenes.At(gameObject, wire.Key);
                // Captured once, so every listener hands over this copy rather than the object the
                // path was recorded on.
                GameObject root = gameObject;
                if (button.GetComponent<Button>() != null)
                    button.GetComponent<Button>().onClick.AddListener(() => wire.Value(root));
                else
                    button.GetComponent<SimpleButton>().onClick.AddListener(() => wire.Value(root));
            }
        }
    }

    public static partial class Scenes
    {
        public const string version = "1.0.0-alpha";
        public const string adminName = "admin";
        public const string demoName = "demo";
        public const string demoPassword = "demo";

        /// <summary>
        /// Looked up by name on each use, so it finds whichever object of that name is in the scene
        /// at click time.
        /// </summary>
        static GameManager Manager => GameObject.Find("GameManager").GetComponent<GameManager>();
        static XsollaLogin Login => GameObject.Find("XsollaLogin").GetComponent<XsollaLogin>();

        /// <summary>Registers both scenes, loads scene 0 and gives the typed commands.</summary>
        public static Commands StartGame(string url, string gameVersion, string nicknamesFile)
        {
            // Host and the wires are emptied first, so a new StartGame begins from nothing.
            Host.Reset();
            Wiring.wires.Clear();
            // Loading a scene runs its builder. Scene 1's builder keeps the url, the version and
            // the nicknames file.
            UnityEngine.SceneManagement.SceneManager.builders[0] = BuildBoot;
            UnityEngine.SceneManagement.SceneManager.builders[1] = () => BuildMain(url, gameVersion, nicknamesFile);
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            return new Commands();
        }

        #region Helpers
        public static GameObject Child(Transform parent, string name, bool active = true)
        {
            // The active state is set before parenting. SetParent with false keeps the new
            // object's zero local position under its parent.
            GameObject obj = new GameObject(name);
            obj.SetActive(active);
            if (parent != null)
                obj.transform.SetParent(parent, false);
            return obj;
        }

        public static T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            return Child(parent, name, active).AddComponent<T>();
        }

        public static GameObject At(GameObject root, string path)
        {
            // Follows each slash-separated name down from root: "buttons/play" finds buttons, then
            // play under it.
            Transform cur = root.transform;
            foreach (string name in path.Split('/'))
                cur = cur.Find(name);
            return cur.gameObject;
        }

        static string PathOf(GameObject obj, out GameObject root)
        {
            // Climbs from obj until the parent carries a Wiring, and returns that parent as root.
            // For example, play under buttons under Main yields "buttons/play" with Main as root.
            // The object must lie below a Wiring root.
            string path = obj.name;
            Transform cur = obj.transform;
            while (cur.parent != null && cur.parent.GetComponent<Wiring>() == null)
            {
                cur = cur.parent;
                path = cur.gameObject.name + "/" + path;
            }
            root = cur.parent.gameObject;
            return path;
        }

        /// <summary>A button under a wired root (a menu prefab or a scene object).</summary>
        static GameObject Click(Transform parent, string name, Action<GameObject> onClick, string label = null)
        {
            GameObject obj = Child(parent, name);
            obj.AddComponent<Button>();
            if (label != null)
                Text(obj.transform, "label", label);
            On(obj, onClick);
            return obj;
        }

        static void On(GameObject button, Action<GameObject> onClick)
        {
            string path = PathOf(button, out GameObject root);
            // Stored under the root's key, so Wiring.Awake attaches the action on every copy of
            // that root.
            Wiring.wires[root.GetComponent<Wiring>().key].Add(new KeyValuePair<string, Action<GameObject>>(path, onClick));
        }

        /// <summary>A root whose buttons are wired; a prefab when asked, else an inactive scene object.</summary>
        static GameObject Root(string name, bool prefab)
        {
            // Created inactive, so Wiring.Awake waits for activation or a copy. A new root with an
            // existing name replaces that name's wires.
            GameObject obj = Child(null, name, false);
            obj.AddComponent<Wiring>().key = name;
            Wiring.wires[name] = new List<KeyValuePair<string, Action<GameObject>>>();
            return prefab ? obj.AsPrefab() : obj;
        }

        public static TMP_Text Text(Transform parent, string name, string text = "")
        {
            TMP_Text tmp = Add<TextMeshProUGUI>(parent, name);
            tmp.text = text;
            return tmp;
        }

        /// <summary>A text that follows the user's language.</summary>
        static TMP_Text Label(Transform parent, string name, string english, string russian)
        {
            TMP_Text tmp = Text(parent, name);
            Language language = tmp.gameObject.AddComponent<Language>();
            // The texts array holds English, then Russian, so indexes 0 and 1 pick the language.
            Set(language, "texts", new[] { english, russian });
            Set(language, "tmpText", tmp);
            return tmp;
        }

        public static void Set(object obj, string field, object value)
        {
            // Walks from the object's own type up through its base types, so private fields
            // declared on a base class are found too. The match on the most derived type wins.
            for (Type type = obj.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (info != null)
                {
                    info.SetValue(obj, value);
                    return;
                }
            }
            throw new MissingFieldException(obj.GetType().Name, field);
        }

        /// <summary>
        /// Gives a component's unset UI fields (serialized texts, images, buttons, sliders, input
        /// fields and plain objects) child objects named after the field, under parent.
        /// </summary>
        public static T Fill<T>(T comp, Transform parent = null, params string[] only) where T : Component
        {
            parent = parent ?? comp.transform;
            // Stops before MonoBehaviour. DeclaredOnly reads each class level's own fields just
            // once.
            for (Type type = comp.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo info in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Private fields count only with SerializeField. A non-empty only list limits
                    // the work to the named fields.
                    if ((!info.IsPublic && info.GetCustomAttribute<SerializeField>() == null) || (only.Length > 0 && Array.IndexOf(only, info.Name) < 0))
                        continue;
                    // Each empty slot of an existing array gets a child named with its index: a
                    // two-slot TMP_Text array named x gets x0 and x1.
                    if (info.FieldType.IsArray && info.GetValue(comp) is Array array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            if (array.GetValue(i) as UnityEngine.Object == null)
                                array.SetValue(Make(info.FieldType.GetElementType(), parent, info.Name + i), i);
                    }
                    else if (info.GetValue(comp) as UnityEngine.Object == null && Make(info.FieldType, parent, info.Name) is object made)
                        info.SetValue(comp, made);
                }
            }
            return comp;
        }

        static object Make(Type type, Transform parent, string name)
        {
            // Types not listed here give null.
            if (type == typeof(GameObject))
                return Child(parent, name);
            if (type == typeof(TMP_Text) || type == typeof(TextMeshProUGUI))
                return Text(parent, name);
            if (type == typeof(Image) || type == typeof(Button) || type == typeof(Slider) || type == typeof(TMP_InputField))
                return Child(parent, name).AddComponent(type);
            return null;
        }
        #endregion

        #region Scene 0
        static void BuildBoot()
        {
            // Scene 0 is a single LoadScene object, filled before it is activated.
            GameObject load = Child(null, "LoadScene", false);
            Fill(load.AddComponent<LoadScene>());
            load.SetActive(true);
        }
        #endregion
    }
}
