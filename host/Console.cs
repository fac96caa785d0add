// The host's console: one command a line, run on the main thread between frames. Tests can drive a
// scene with it too (Execute, Screen).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using BestHTTP.JSON;
using PokerServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Runs the console commands of the README ("The host's console") against the current scene. Type[i] is the
    /// i-th active component of that type (FindObjectsOfType order); the index may be left out for 0.
    /// </summary>
    public class HostConsole
    {
        #region Private Data Members

        /// <summary>
        /// Group 1 is lazy and may hold dots, so it stops at the last ".member". For example,
        /// "LoginPanel[1].btnLogin" gives the type "LoginPanel", index "1" and member "btnLogin".
        /// "UnityEngine.UI.Button.onClick" gives the type "UnityEngine.UI.Button" and the member
        /// "onClick", because \w+ cannot cross a dot.
        /// </summary>
        private static readonly Regex TargetPattern = new Regex(@"^([\w\.]+?)(?:\[(\d+)\])?\.(\w+)$");

        /// <summary>
        /// Receives every answer, error line and screen dump; HostConsole writes to it but never
        /// closes it.
        /// </summary>
        private readonly TextWriter _output;
        /// <summary>
        /// May be null; every server command goes through Server(), which throws then.
        /// </summary>
        private readonly GameServer _server;

        #endregion

        #region Public Methods

        /// <param name="output">Where answers and the screen go.</param>
        /// <param name="server">The game server stand-in, or null when the host runs without one.</param>
        public HostConsole(TextWriter output, GameServer server)
        {
            _output = output;
            _server = server;
        }

        /// <summary>
        /// Set by quit.
        /// </summary>
        public bool QuitRequested { get; private set; }

        /// <summary>
        /// Runs one command line. Returns the seconds of frames to run before the next command
        /// (wait), otherwise 0. Errors are written to the output, never thrown.
        /// </summary>
        public float Execute(string line)
        {
            // Trimming first lets a line of spaces count as empty and an indented "#" count as a
            // comment.
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return 0;
            }

            // The line splits into at most two parts, so the argument keeps its inner spaces. For
            // example, "type LoginPanel.inputFieldUsername ann b" gives the command "type" and the
            // rest "LoginPanel.inputFieldUsername ann b".
            string[] words = line.Split(new[] { ' ' }, 2);
            // Command words match in any case; the arguments keep theirs.
            string command = words[0].ToLowerInvariant();
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;

            // Every failing command ends in one of the catches below, so a bad line is reported
            // and the next line still runs.
            try
            {
                switch (command)
                {
                    case "tap":
                        Tap(rest);
                        break;
                    case "type":
                        TypeText(rest);
                        break;
                    case "set":
                        Set(rest);
                        break;
                    case "key":
                        // The key name is parsed ignoring case, so "key escape" gives
                        // KeyCode.Escape.
                        Input.PressKey(ParseEnum<KeyCode>(rest));
                        break;
                    case "wait":
                        // This is the only command that returns nonzero; "wait 1.5" gives 1.5 on
                        // any locale. A missing number throws FormatException, which the catch
                        // reports, and 0 is returned.
                        return float.Parse(rest, CultureInfo.InvariantCulture);
                    case "screen":
                        // Write rather than WriteLine, because every line of Screen's text already
                        // ends with a newline.
                        _output.Write(Screen());
                        break;
                    case "pause":
                    case "resume":
                        // One engine call serves both words; the flag is true for pause and false
                        // for resume.
                        EngineLoop.SendApplicationPause(command == "pause");
                        break;
                    case "offline":
                        // Sets only the reachability value that game code reads through
                        // Application.internetReachability.
                        Application.internetReachability = NetworkReachability.NotReachable;
                        break;
                    case "online":
                        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                        break;
                    case "platform":
                        // Lets a script change the platform the game sees, for example "platform
                        // Android"; the name is parsed ignoring case.
                        Application.platform = ParseEnum<RuntimePlatform>(rest);
                        break;
                    case "gallery":
                        // The path is made absolute against the current directory and kept even
                        // when the file is missing; a missing file only gets a warning.
                        AndroidJavaClass.GalleryImagePath = Path.GetFullPath(rest);
                        if (!File.Exists(AndroidJavaClass.GalleryImagePath))
                        {
                            _output.WriteLine("warning: no such file " + AndroidJavaClass.GalleryImagePath);
                        }
                        break;
                    case "seat":
                        {
                            // "seat ann 5000" gives the name "ann" and 5000 chips. A missing chips
                            // word throws IndexOutOfRangeException, which is reported as an error.
                            string[] seat = rest.Split(' ');
                            _output.WriteLine(Server().SeatOpponent(seat[0], long.Parse(seat[1], CultureInfo.InvariantCulture)));
                        }
                        break;
                    case "emit":
                        {
                            // The first word is the event name. The rest is cut into JSON values,
                            // each is decoded, and they are sent as the event's arguments. `emit E
                            // {"a": 1} 2` sends two values, and a bare `emit E` sends an empty
                            // array.
                            string[] emit = rest.Split(new[] { ' ' }, 2);
                            Server().EmitToPlayerTable(emit[0], SplitJsonValues(emit.Length > 1 ? emit[1] : string.Empty).Select(Json.Decode).ToArray());
                        }
                        break;
                    case "drop":
                        Server().DropPlayer();
                        break;
                    case "quit":
                        // Only sets the flag; the caller reads QuitRequested and stops its loop.
                        QuitRequested = true;
                        break;
                    case "help":
                        _output.WriteLine("tap Type[i].Method [arg] | type Type[i].field text | set Type[i].field value | key KeyCode | wait seconds | screen");
                        _output.WriteLine("pause | resume | offline | online | platform Name | gallery path | seat name chips | emit Event json... | drop | quit");
                        break;
                    default:
                        _output.WriteLine("error: unknown command " + command + " (help lists them)");
                        break;
                }
            }
            catch (TargetInvocationException e)
            {
                // The game's code threw, as Unity would log it.
                _output.WriteLine("error: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                // The full inner exception, with its stack, goes to stderr, so the answer on the
                // output stays one line.
                Console.Error.WriteLine(e.InnerException);
            }
            catch (Exception e)
            {
                // Any other failure, such as a bad number, a missing member or an index past the
                // end, becomes a single error line.
                _output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
            // Every command but wait returns 0, so no frames are held back.
            return 0;
        }

        /// <summary>
        /// What is shown: each active panel of UIManager (and its loader, message and confirmation
        /// views) with its active texts (those not empty), input fields, toggles, sliders, dropdowns
        /// and buttons, by the field names they were made for; panels, seats and rows inside a panel
        /// are indented under it.
        /// </summary>
        public string Screen()
        {
            StringBuilder sb = new StringBuilder();
            Scene scene = SceneManager.GetActiveScene();
            // The scene line always comes first, even when nothing else is printed.
            sb.AppendLine("scene: " + scene.name);

            // In a scene without a UIManager, only the scene line is returned.
            UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
            if (ui == null)
            {
                return sb.ToString();
            }

            List<GameObject> panels = new List<GameObject>();
            // Panels come from UIManager's public instance fields: a GameObject field as it is, or
            // a MonoBehaviour from the game's own assembly through its object. Engine components
            // such as a Text are left out.
            foreach (FieldInfo field in typeof(UIManager).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object value = field.GetValue(ui);
                GameObject go = value is GameObject ? (GameObject)value
                    : value is MonoBehaviour && value.GetType().Assembly == typeof(UIManager).Assembly ? ((MonoBehaviour)value).gameObject : null;
                // Two fields that name the same object list it once.
                if (go != null && !panels.Contains(go))
                {
                    panels.Add(go);
                }
            }

            foreach (GameObject panel in panels)
            {
                // A panel is printed at the top only when it is shown and sits under no other
                // listed panel. A nested panel is reached by its ancestor's recursive walk, so it
                // prints once, indented.
                if (!panel.activeInHierarchy || panels.Any(p => p != panel && IsAncestor(p.transform, panel.transform)))
                {
                    continue;
                }

                MonoBehaviour game = GameComponent(panel);
                // The label is "name (Type)" when the object carries a game component, for example
                // "LobbyPanel (LobbyPanel)".
                sb.AppendLine(game != null ? panel.name + " (" + game.GetType().Name + ")" : panel.name);
                PrintChildren(panel.transform, "  ", sb);
            }
            return sb.ToString();
        }

        #endregion

        #region Commands

        private void Tap(string rest)
        {
            // The first word is the target; anything after it is one argument, spaces kept.
            string[] words = rest.Split(new[] { ' ' }, 2);
            Component target;
            string member;
            // A malformed spec, an unknown type or a missing component throws here, and Execute
            // reports it.
            Resolve(words[0], out target, out member);
            string arg = words.Length > 1 ? words[1] : null;

            // A button (a field, or a button object of that name in the component's object) is tapped
            // as a finger would.
            FieldInfo field = target.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Collects every public instance overload with the member's name.
            List<MethodInfo> methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name == member).ToList();
            // A field of that name decides: its value if it is a Button, otherwise null, and the
            // call falls through to the methods. Only when there is no such field and no such
            // method is a descendant object with that name searched for a Button. So "tap
            // LobbyPanel.btnLogout" finds the generated button object when btnLogout is not a
            // field.
            Button button = field != null ? field.GetValue(target) as Button
                : methods.Count == 0 ? FindButton(target.transform, member) : null;
            if (button != null)
            {
                EnsureUsable(button, member);
                // Invoking onClick runs its listeners directly; the EnsureUsable check before it
                // keeps a hidden or disabled button from firing.
                button.onClick.Invoke();
                return;
            }

            // Reaching here with no methods means neither a button nor a method matched the name.
            if (methods.Count == 0)
            {
                throw new MissingMethodException(target.GetType().Name, member);
            }

            // Overloads are chosen in this order: the exact parameter count, then one whose extra
            // parameters all have defaults, then the first one. For overloads M() and M(int) with
            // the argument "3", given is 1, so M(int) is chosen.
            int given = arg == null ? 0 : 1;
            MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == given)
                ?? methods.FirstOrDefault(m => m.GetParameters().Length >= given && m.GetParameters().Skip(given).All(p => p.HasDefaultValue))
                ?? methods[0];

            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            // Only the first parameter can come from the console; every later one needs a default
            // value.
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i == 0 && arg != null)
                {
                    args[i] = Convert(arg, parameters[i].ParameterType);
                }
                else if (parameters[i].HasDefaultValue)
                {
                    args[i] = parameters[i].DefaultValue;
                }
                else
                {
                    // A method with two required parameters always stops here, whether or not an
                    // argument is given.
                    throw new ArgumentException(member + " takes " + parameters.Length + " argument(s)");
                }
            }

            // The game's exceptions arrive wrapped in TargetInvocationException and are unwrapped
            // by Execute's catch.
            object result = method.Invoke(target, args);
            // A non-void result is printed through Describe, for example "GetValue = 0.33" for a
            // float.
            if (method.ReturnType != typeof(void))
            {
                _output.WriteLine(member + " = " + Describe(result));
            }
        }

        /// <summary>
        /// A player can only use a control that is shown and interactable.
        /// </summary>
        private static void EnsureUsable(Selectable control, string name)
        {
            // activeInHierarchy counts a control under a hidden panel as not shown, even when its
            // own object is active. Visibility is checked before interactability in the message.
            if (!control.gameObject.activeInHierarchy || !control.interactable)
            {
                throw new InvalidOperationException(name + " is " + (control.gameObject.activeInHierarchy ? "not interactable" : "not shown"));
            }
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first match.
        /// </summary>
        private static Button FindButton(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                // An object with the right name but no Button does not end the search; its
                // children are searched as well.
                Button button = child.gameObject.name == name ? child.gameObject.GetComponent<Button>() : null;
                if (button == null)
                {
                    button = FindButton(child, name);
                }
                if (button != null)
                {
                    return button;
                }
            }
            return null;
        }

        private void TypeText(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            // The field, public or private, must hold an InputField; otherwise an
            // ArgumentException is thrown.
            InputField input = ControlField<InputField>(words[0]);
            EnsureUsable(input, words[0]);
            // The whole text replaces the old value; with no text given, the field is cleared.
            input.text = words.Length > 1 ? words[1] : string.Empty;
            // Setting text alone does not fire onEndEdit, so it is invoked with the new text and
            // the end-of-edit handlers run.
            input.onEndEdit.Invoke(input.text);
        }

        private void Set(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            // The value is trimmed, so "set X.slider  0.5 " reads 0.5.
            string value = words.Length > 1 ? words[1].Trim() : string.Empty;
            Selectable control = ControlField<Selectable>(words[0]);
            EnsureUsable(control, words[0]);

            // Setting these through their properties fires their onValueChanged handlers when the
            // value changes. A toggle takes on/off/true/false/1/0, a slider takes an invariant
            // float, and a dropdown takes an option index.
            if (control is Toggle)
            {
                ((Toggle)control).isOn = (bool)Convert(value, typeof(bool));
            }
            else if (control is Slider)
            {
                ((Slider)control).value = (float)Convert(value, typeof(float));
            }
            else if (control is Dropdown)
            {
                ((Dropdown)control).value = (int)Convert(value, typeof(int));
            }
            else
            {
                // For example, a Button or InputField field ends here.
                throw new ArgumentException(words[0] + " is not a toggle, slider or dropdown");
            }
        }

        private GameServer Server()
        {
            if (_server == null)
            {
                // Raised for seat, emit and drop; Execute prints it as an error line.
                throw new InvalidOperationException("no server (the host runs with --no-server)");
            }
            return _server;
        }

        #endregion

        #region Resolving Targets

        /// <summary>
        /// "Type[i].member": the i-th active component of the type, and the member's name.
        /// </summary>
        private static void Resolve(string spec, out Component target, out string member)
        {
            Match match = TargetPattern.Match(spec);
            if (!match.Success)
            {
                throw new FormatException("expected Type[i].member, got " + spec);
            }

            // A left-out index means 0, so "PokerPlayer[3].btnProfile" is the fourth active
            // PokerPlayer and "PokerPlayer.btnProfile" is the first.
            target = Find(match.Groups[1].Value, match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0);
            member = match.Groups[3].Value;
        }

        private static Component Find(string typeName, int index)
        {
            Type type = FindType(typeName);
            // FindObjectsOfType returns only active objects, and its order defines the index.
            UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(type);
            // The pattern admits only digits, so the index is never negative; only the upper bound
            // needs checking.
            if (index >= found.Length)
            {
                throw new IndexOutOfRangeException(found.Length + " active " + typeName + " (index " + index + ")");
            }
            // The cast holds because FindType returns only Component types.
            return (Component)found[index];
        }

        /// <summary>
        /// A component type by name (or full name): the game's own first, then the engine's.
        /// </summary>
        private static Type FindType(string name)
        {
            // The game's assembly is searched first, so a game type with an engine type's short
            // name wins.
            Assembly[] assemblies = { typeof(UIManager).Assembly, typeof(GameObject).Assembly };
            foreach (Assembly assembly in assemblies)
            {
                // Accepts the short or full name, for example "Slider" or "UnityEngine.UI.Slider".
                Type type = assembly.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                if (type != null)
                {
                    return type;
                }
            }
            throw new ArgumentException("no component type " + name);
        }

        private static T ControlField<T>(string spec) where T : class
        {
            Component target;
            string member;
            Resolve(spec, out target, out member);
            FieldInfo field = target.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // `as T` gives null for a value of another type, so a missing field and a wrong type
            // share the error below.
            T control = field == null ? null : field.GetValue(target) as T;
            if (control == null)
            {
                throw new ArgumentException(spec + " is not a " + typeof(T).Name);
            }
            return control;
        }

        /// <summary>
        /// A console word as a value of the type: on/off for bools, names for enums, Type[i] for
        /// components, invariant numbers.
        /// </summary>
        private static object Convert(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(bool))
            {
                // Lowercasing lets "On", "TRUE" and "off" all parse.
                switch (text.ToLowerInvariant())
                {
                    case "on":
                    case "true":
                    case "1":
                        return true;
                    case "off":
                    case "false":
                    case "0":
                        return false;
                }
                throw new FormatException("expected on or off, got " + text);
            }
            if (type.IsEnum)
            {
                // Ignores case; Enum.Parse also accepts a numeric string such as "2".
                return Enum.Parse(type, text, true);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // The same "Type[i]" form as Resolve, without a member: "Seat[2]" is the third
                // active Seat.
                Match match = Regex.Match(text, @"^([\w\.]+)(?:\[(\d+)\])?$");
                return Find(match.Groups[1].Value, match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0);
            }
            // With the invariant culture, "0.5" reads the same on any machine; "12" becomes 12 for
            // an int.
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static T ParseEnum<T>(string text)
        {
            // Trimmed so stray spaces around the name still parse.
            return (T)Enum.Parse(typeof(T), text.Trim(), true);
        }

        /// <summary>
        /// Whitespace-separated JSON values: {"a": 1} [2, 3] "text" 4.
        /// </summary>
        private static List<string> SplitJsonValues(string text)
        {
            List<string> values = new List<string>();
            // Counts braces and brackets opened outside strings; a value ends at whitespace only
            // at depth 0 and outside a string.
            int depth = 0;
            // -1 means between values, where whitespace is skipped.
            int start = -1;
            bool inString = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (start < 0)
                {
                    if (char.IsWhiteSpace(ch))
                    {
                        continue;
                    }
                    // The first character that is not whitespace starts a new value.
                    start = i;
                }

                if (inString)
                {
                    if (ch == '\\')
                    {
                        // Skips the escaped character, so \" inside a string does not close it.
                        i++;
                    }
                    else if (ch == '"')
                    {
                        inString = false;
                    }
                }
                else if (ch == '"')
                {
                    inString = true;
                }
                else if (ch == '{' || ch == '[')
                {
                    depth++;
                }
                else if (ch == '}' || ch == ']')
                {
                    depth--;
                }
                else if (depth == 0 && char.IsWhiteSpace(ch))
                {
                    // For example, `{"a": 1} [2, 3] "x y"` gives `{"a": 1}`, `[2, 3]` and `"x y"`;
                    // the spaces inside the braces and the string do not split.
                    values.Add(text.Substring(start, i - start));
                    start = -1;
                }
            }
            if (start >= 0)
            {
                // The last value has no trailing whitespace to end it.
                values.Add(text.Substring(start));
            }
            return values;
        }

        #endregion

        #region Printing

        private static void PrintChildren(Transform parent, string indent, StringBuilder sb)
        {
            // Buttons of all these children are gathered and printed as one "buttons:" line after
            // them, at this indent.
            List<string> buttons = new List<string>();
            foreach (Transform child in parent)
            {
                Print(child.gameObject, indent, sb, buttons);
            }
            if (buttons.Count > 0)
            {
                sb.AppendLine(indent + "buttons: " + string.Join(", ", buttons));
            }
        }

        private static void Print(GameObject go, string indent, StringBuilder sb, List<string> buttons)
        {
            // activeSelf is enough because the walk never enters an inactive parent.
            if (!go.activeSelf)
            {
                return;
            }

            MonoBehaviour game = GameComponent(go);
            if (game is PokerCard)
            {
                string card = ((PokerCard)game).currentCard;
                // A card shows its face code, or "(back)" when currentCard is empty.
                sb.AppendLine(indent + go.name + ": card " + (string.IsNullOrEmpty(card) ? "(back)" : card));
                return;
            }
            // Another game component prints as one line with its own Text, if any, and its
            // children are indented one level deeper.
            if (game != null)
            {
                Text own = go.GetComponent<Text>();
                sb.AppendLine(indent + go.name + " (" + game.GetType().Name + ")" + (own != null && own.text.Length > 0 ? ": " + own.text : string.Empty));
                PrintChildren(go.transform, indent + "  ", sb);
                return;
            }

            // Only the first control found in the order below is printed, and a control's
            // children, such as its label, are not walked.
            InputField input = go.GetComponent<InputField>();
            Dropdown dropdown = go.GetComponent<Dropdown>();
            Toggle toggle = go.GetComponent<Toggle>();
            Slider slider = go.GetComponent<Slider>();
            Button button = go.GetComponent<Button>();
            Text text = go.GetComponent<Text>();

            if (input != null)
            {
                sb.AppendLine(indent + go.name + ": \"" + input.text + "\"" + (input.interactable ? string.Empty : " (locked)"));
            }
            else if (dropdown != null)
            {
                // An index outside the options prints "-". Value 1 with options "5 Seats" and "9
                // Seats" prints "9 Seats (1 of 2)".
                string option = dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "-";
                sb.AppendLine(indent + go.name + ": " + option + " (" + dropdown.value + " of " + dropdown.options.Count + ")");
            }
            else if (toggle != null)
            {
                sb.AppendLine(indent + go.name + ": " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? string.Empty : " (locked)"));
            }
            else if (slider != null)
            {
                // Prints, for example, "0.5 (0..1)".
                sb.AppendLine(indent + go.name + ": " + Describe(slider.value) + " (" + Describe(slider.minValue) + ".." + Describe(slider.maxValue) + ")");
            }
            else if (button != null)
            {
                // A button is not printed in place; it joins the caller's list and gets " (off)"
                // when it is not interactable.
                buttons.Add(go.name + (button.interactable ? string.Empty : " (off)"));
            }
            else if (text == null && go.GetComponents<Component>().Length == 1 && !go.name.EndsWith("Holder"))
            {
                // A group made for a field (loginObject, cashGameObject, texas...): its contents indented under it.
                StringBuilder group = new StringBuilder();
                // The group prints into its own builder first, so a group with nothing shown
                // leaves no line.
                PrintChildren(go.transform, indent + "  ", group);
                if (group.Length > 0)
                {
                    sb.AppendLine(indent + go.name);
                    sb.Append(group);
                }
            }
            else
            {
                // A multi-line text continues under its first line. "txtMessage" with "a\nb"
                // prints "txtMessage: a", then "b" after 12 more spaces (name length 10 + 2).
                if (text != null && !string.IsNullOrEmpty(text.text))
                {
                    // TrimEnd keeps a trailing newline from printing a blank line.
                    string[] lines = text.text.TrimEnd('\n').Split('\n');
                    sb.AppendLine(indent + go.name + ": " + lines[0]);
                    string more = indent + new string(' ', go.name.Length + 2);
                    foreach (string line in lines.Skip(1))
                    {
                        sb.AppendLine(more + line);
                    }
                }

                // Children stay at the same indent and share the buttons list, so a wrapper object
                // without a control or game component adds no level.
                foreach (Transform child in go.transform)
                {
                    Print(child.gameObject, indent, sb, buttons);
                }
            }
        }

        /// <summary>
        /// The game's own component on an object (a panel, seat, row, card), if any.
        /// </summary>
        private static MonoBehaviour GameComponent(GameObject go)
        {
            // Null entries, which GetComponents gives for missing scripts, are skipped; the first
            // component from the game's assembly wins.
            return go.GetComponents<MonoBehaviour>().FirstOrDefault(c => c != null && c.GetType().Assembly == typeof(UIManager).Assembly);
        }

        private static bool IsAncestor(Transform ancestor, Transform t)
        {
            // Starting at the parent means an object is not its own ancestor.
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                if (p == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        private static string Describe(object value)
        {
            if (value is float || value is double)
            {
                // "0.##" keeps at most two decimals and drops trailing zeros: 0.5 gives "0.5", 1
                // gives "1", and 0.333 gives "0.33".
                return System.Convert.ToDouble(value).ToString("0.##", CultureInfo.InvariantCulture);
            }
            return value == null ? "null" : value.ToString();
        }

        #endregion
    }
}
