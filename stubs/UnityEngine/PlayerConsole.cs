// Stand-in for the host's screen and input (a Unity player's window, keyboard and pointer): frames run while
// commands are read from a TextReader; after each command the active UI is printed as text, indented by
// hierarchy: panels (components deriving from a class named BasePanel) as "== name ==", texts, input fields
// as name: "value", buttons as [label]. Blank lines and lines starting with # are skipped. Commands:
//   type <field> <text>                 types into the InputField (or picks the Dropdown option) named so
//   click <button>                      clicks the object named so, or the button with that label
//   call <Component> <Method> [arg]     calls a public method of that component, as an Inspector-wired listener does
//   press <KeyCode>                     presses a key for one frame (press Escape is the back key)
//   wait <seconds>                      runs frames that long
//   quit                                quits the app; the end of the input quits too
// Names are GameObject names or the end of their path (Panel/Email); a name with spaces is put in quotes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Frames run without pause while a worker task reads the next input line, so coroutines and
    /// web requests go on between commands. After each command, including a failed one whose
    /// message is printed after "!", a further second of frames runs before the UI tree and a "--"
    /// line are printed. Commands look for their targets among components of objects active in the
    /// hierarchy, and call also searches every live object's components. A Selectable is printed as
    /// one line and its children are not walked. An object with no line of its own passes its depth
    /// unchanged to its children.
    /// </summary>
    public static class PlayerConsole
    {
        private const float SettleSeconds = 1f;

        /// <summary>
        /// Plays the loaded scene: frames go on while the next command is awaited; returns once the app quits.
        /// </summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Task<string> next = Task.Run(input.ReadLine);
            RunFor(SettleSeconds);
            Print(output);
            while (!Runtime.QuitRequested)
            {
                if (!next.IsCompleted)
                {
                    Runtime.Frame();
                    continue;
                }

                string line = next.Result?.Trim();
                if (line == null)
                {
                    Application.Quit();
                    break;
                }

                next = Task.Run(input.ReadLine);
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                output.WriteLine("> " + line);
                try
                {
                    Execute(line);
                }
                catch (Exception e)
                {
                    output.WriteLine("! " + e.Message);
                }

                RunFor(SettleSeconds);
                Print(output);
            }
        }

        private static void Execute(string line)
        {
            string command = First(line, out string rest);
            switch (command.ToLowerInvariant())
            {
                case "type":
                    TypeInto(First(rest, out string text), Unquote(text));
                    break;
                case "click":
                    Click(Unquote(rest));
                    break;
                case "call":
                    string type = First(rest, out string method);
                    Call(type, First(method, out string arg), arg.Length == 0 ? null : Unquote(arg));
                    break;
                case "press":
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    break;
                case "wait":
                    RunFor(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    throw new ArgumentException("unknown command: " + command);
            }
        }

        private static void TypeInto(string name, string text)
        {
            InputField field = Shown<InputField>().FirstOrDefault(f => Named(f.gameObject, name));
            if (field != null)
            {
                if (!field.IsInteractable())
                {
                    throw new InvalidOperationException(name + " is not interactable");
                }

                field.ActivateInputField();
                field.text = text;
                field.DeactivateInputField();
                return;
            }

            Dropdown dropdown = Shown<Dropdown>().FirstOrDefault(d => Named(d.gameObject, name)) ?? throw new ArgumentException("no input field " + name);
            int index = dropdown.options.FindIndex(o => o.text == text);
            dropdown.value = index >= 0 ? index : throw new ArgumentException("no option " + text);
        }

        private static void Click(string name)
        {
            GameObject target = Shown<Component>().Select(c => c.gameObject).FirstOrDefault(g => Named(g, name) && g.GetComponent<IPointerClickHandler>() != null)
                ?? Shown<Button>().Select(b => b.gameObject).FirstOrDefault(g => string.Equals(Label(g), name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no button " + name);
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, clickCount = 1 };
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(click);
            }
        }

        private static void Call(string typeName, string methodName, string arg)
        {
            int count = arg == null ? 0 : 1;
            Component target = Shown<Component>().Concat(Runtime.LiveObjects().SelectMany(g => g.GetComponents<Component>()))
                .FirstOrDefault(c => IsA(c.GetType(), typeName)) ?? throw new ArgumentException("no component " + typeName);
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= count && m.GetParameters().Length >= count)
                ?? throw new ArgumentException("no public method " + typeName + "." + methodName + " taking " + count + " argument(s)");
            object[] args = method.GetParameters().Select((p, i) => i < count ? PersistentCall.Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static void RunFor(float seconds)
        {
            double end = Runtime.RealSeconds + seconds;
            while (Runtime.RealSeconds < end && !Runtime.QuitRequested)
            {
                Runtime.Frame();
            }
        }

        private static void Print(TextWriter output)
        {
            foreach (GameObject root in Runtime.LiveObjects().Where(g => g.transform.parent == null && g.activeSelf))
            {
                var lines = new List<string>();
                Describe(root, 1, lines);
                if (lines.Count > 0)
                {
                    output.WriteLine(root.name);
                    lines.ForEach(output.WriteLine);
                }
            }

            output.WriteLine("--");
        }

        private static void Describe(GameObject g, int depth, List<string> lines)
        {
            string line = Line(g);
            if (line != null)
            {
                lines.Add(new string(' ', 2 * depth) + line.Replace("\n", " "));
            }

            if (g.GetComponent<Selectable>() == null)
            {
                foreach (Transform child in g.transform)
                {
                    if (child.gameObject.activeSelf)
                    {
                        Describe(child.gameObject, line == null ? depth : depth + 1, lines);
                    }
                }
            }
        }

        private static string Line(GameObject g)
        {
            if (g.GetComponent<InputField>() is InputField field)
            {
                return g.name + ": \"" + (field.inputType == InputField.InputType.Password ? new string('*', field.text.Length) : field.text) + "\"";
            }

            if (g.GetComponent<Dropdown>() is Dropdown dropdown)
            {
                return g.name + ": " + string.Join(" | ", dropdown.options.Select((o, i) => i == dropdown.value ? "<" + o.text + ">" : o.text));
            }

            if (g.GetComponent<Slider>() is Slider slider)
            {
                return g.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
            }

            if (g.GetComponent<Selectable>() is Selectable selectable)
            {
                return "[" + Label(g) + "]" + (selectable.IsInteractable() ? string.Empty : " (disabled)");
            }

            if (g.GetComponents<Component>().Any(c => IsA(c.GetType(), "BasePanel")))
            {
                return "== " + g.name + " ==";
            }

            Text text = g.GetComponent<Text>();
            return text != null && text.enabled && text.text.Trim().Length > 0 ? text.text.Trim() : null;
        }

        private static string Label(GameObject g)
        {
            string label = string.Join(" ", g.GetComponentsInChildren<Text>().Where(t => t.enabled).Select(t => t.text.Trim()).Where(t => t.Length > 0));
            return label.Length > 0 ? label : g.name;
        }

        private static IEnumerable<T> Shown<T>()
        {
            return Runtime.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());
        }

        private static bool Named(GameObject g, string name)
        {
            string path = g.name;
            for (Transform t = g.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }

            return g.name == name || path.EndsWith("/" + name);
        }

        private static bool IsA(System.Type type, string name)
        {
            return type != null && (type.Name == name || type.FullName == name || IsA(type.BaseType, name));
        }

        private static string First(string text, out string rest)
        {
            text = text.Trim();
            int end = text.StartsWith("\"") ? text.IndexOf('"', 1) + 1 : text.IndexOf(' ');
            end = end <= 0 ? text.Length : end;
            rest = text.Substring(end).Trim();
            return Unquote(text.Substring(0, end));
        }

        private static string Unquote(string text)
        {
            return text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }
    }
}
