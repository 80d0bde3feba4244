// Typed commands: the host's stand-in for the player's mouse and keyboard.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xsolla.Demo;

namespace Example
{
    /// <summary>
    /// Holds no state of its own. Each Run call reads one line, acts on the live scene objects
    /// through Host, and returns any text to print, or an empty string when there is nothing to
    /// say.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// One frame of game time, 1/60 second, used for every Host.RunFrame call here.
        /// </summary>
        public const float frame = 1f / 60f;

        /// <summary>Runs one typed line and gives back what it prints.</summary>
        public string Run(string line)
        {
            // Splits into at most three words, so the last word keeps its spaces: "type title
            // hello world" gives type, title and "hello world".
            string[] words = line.Trim().Split(' ', 3, global::System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            // Commands that need no object are handled first.
            switch (words[0])
            {
                case "wait":
                    // For example, "wait 0.5" runs about 30 frames.
                    Wait(Number(words[1]));
                    return "";
                case "mouse":
                    // Split again without a limit, since this command takes three numbers. "mouse
                    // 5 -2 1" sets the pointer delta to (5, -2) and the scroll to (0, 1).
                    string[] values = line.Trim().Split(' ', global::System.StringSplitOptions.RemoveEmptyEntries);
                    Mouse.current.delta.value = new Vector2(Number(values[1]), Number(values[2]));
                    Mouse.current.scroll.value = new Vector2(0f, Number(values[3]));
                    return "";
                case "show":
                    return Show();
                // Prints nothing. The read loop in Main checks for quit itself and stops.
                case "quit":
                    return "";
            }
            // Every other command needs an object name as its second word.
            if (words.Length < 2)
                return "unknown command: " + line + "\n";
            GameObject target = Find(words[1]);
            if (target == null)
                return "no " + words[1] + " on the screen\n";
            switch (words[0])
            {
                case "click":
                    // A plain Button is tried before a SimpleButton. An object with neither is
                    // reported as not a button, and no frame runs.
                    if (target.GetComponent<Button>() != null)
                        target.GetComponent<Button>().onClick.Invoke();
                    else if (target.GetComponent<SimpleButton>() != null)
                        target.GetComponent<SimpleButton>().onClick.Invoke();
                    else
                        return words[1] + " is not a button\n";
                    break;
                case "type":
                    TMP_InputField field = target.GetComponent<TMP_InputField>();
                    if (field == null)
                        return words[1] + " is not an input field\n";
                    // Without a third word the field is cleared. onEndEdit then fires as if the
                    // user had finished typing.
                    field.text = words.Length > 2 ? words[2] : "";
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "hover":
                    // Every enter handler on the object gets its own fresh PointerEventData.
                    foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>())
                        handler.OnPointerEnter(new PointerEventData());
                    break;
                case "leave":
                    foreach (IPointerExitHandler handler in target.GetComponents<IPointerExitHandler>())
                        handler.OnPointerExit(new PointerEventData());
                    break;
                default:
                    return "unknown command: " + line + "\n";
            }
            // A click or a typed text takes effect in the frames that follow.
            Host.RunFrame(frame);
            return "";
        }

        /// <summary>Runs frames of game time; stops early when the game quits.</summary>
        public void Wait(float seconds)
        {
            // Stops once the passed time reaches seconds or the application asks to quit. Zero or
            // negative seconds run no frame.
            for (float passed = 0f; passed < seconds && !Application.quitRequested; passed += frame)
                Host.RunFrame(frame);
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same under any locale. Text that isn't a number
        /// throws FormatException.
        /// </summary>
        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>An object's name on the screen: its path below the menu it belongs to.</summary>
        public static string NameOf(GameObject obj)
        {
            List<string> names = new List<string>();
            // Collects names from the object up to its topmost ancestor, root first.
            for (Transform t = obj.transform; t != null; t = t.parent)
                names.Insert(0, t.gameObject.name);
            // Under the Canvas the first two names are dropped, so Canvas/Main/buttons/play
            // becomes buttons/play. An object only one level below the Canvas keeps its full path.
            if (names[0] == "Canvas" && names.Count > 2)
                names.RemoveRange(0, 2);
            return string.Join("/", names);
        }

        public static IEnumerable<GameObject> OnScreen()
        {
            // Copies the active objects into a list, so a click that adds or removes objects
            // doesn't change a list already being walked.
            return Host.sceneObjects.Where(o => o.activeInHierarchy).ToList();
        }

        /// <summary>The first object on the screen whose name is the given one or ends with it.</summary>
        public static GameObject Find(string name)
        {
            // The slash before the name stops partial matches: "play" finds buttons/play but not
            // buttons/replay. When several objects match, the first one in Host.sceneObjects wins.
            return OnScreen().FirstOrDefault(o => NameOf(o) == name || NameOf(o).EndsWith("/" + name));
        }

        string Show()
        {
            GameObject manager = GameObject.Find("GameManager");
            // Without a GameManager object, as in scene 0, the menu shows as loading.
            StringBuilder text = new StringBuilder("menu: " + (manager ? manager.GetComponent<MenuStateMachine>()._state.ToString() : "loading") + "\n");
            foreach (GameObject obj in OnScreen())
            {
                string name = NameOf(obj);
                // Each check is separate, so one object can print several lines, one per kind of
                // component it has.
                if (obj.GetComponent<TMP_InputField>() != null)
                    text.Append("input " + name + ": " + obj.GetComponent<TMP_InputField>().text + "\n");
                if (obj.GetComponent<TMP_Text>() != null && obj.GetComponent<TMP_Text>().enabled)
                    text.Append("text " + name + ": " + obj.GetComponent<TMP_Text>().text + "\n");
                if (obj.GetComponent<Button>() != null || obj.GetComponent<SimpleButton>() != null)
                    text.Append("button " + name + "\n");
                if (obj.GetComponent<Slider>() != null)
                    text.Append("slider " + name + ": " + obj.GetComponent<Slider>().value.ToString("0.##", CultureInfo.InvariantCulture) + "\n");
                if (obj.GetComponent<Image>() != null && obj.GetComponent<Image>().enabled)
                    text.Append("bar " + name + ": " + obj.GetComponent<Image>().fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + "\n");
            }
            return text.ToString();
        }
    }
}
