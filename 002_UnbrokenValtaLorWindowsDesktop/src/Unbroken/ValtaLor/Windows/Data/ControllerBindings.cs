namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// The game controller buttons bound to each <see cref="InputAction"/> (a combination: all its buttons held),
    /// kept in Data/ControllerBindings.xml beside the settings.
    /// </summary>
    public static class ControllerBindings
    {
        private static readonly object Sync = new object();
        private static Dictionary<InputAction, int[]> s_Bindings;
        private static string s_LoadedFrom;

        private static string FilePath => Path.Combine(Root.DataManager?.DataFolder ?? Path.Combine(NamingHelper.RootFolder ?? string.Empty, "Data"), "ControllerBindings.xml");

        /// <summary>The buttons bound to the action (zero-based button numbers), empty when none.</summary>
        public static int[] Get(InputAction action)
        {
            lock (Sync)
            {
                return Bindings.TryGetValue(action, out var buttons) ? buttons.ToArray() : new int[0];
            }
        }

        /// <summary>Every action's buttons.</summary>
        public static Dictionary<InputAction, int[]> GetAll()
        {
            lock (Sync)
            {
                return Bindings.ToDictionary(b => b.Key, b => b.Value.ToArray());
            }
        }

        /// <summary>Binds the buttons to the action (none: unbound) and writes the file.</summary>
        public static void Set(InputAction action, IEnumerable<int> buttons)
        {
            lock (Sync)
            {
                var list = (buttons ?? Enumerable.Empty<int>()).Where(b => b >= 0).Distinct().OrderBy(b => b).ToArray();
                if (list.Length == 0)
                {
                    Bindings.Remove(action);
                }
                else
                {
                    Bindings[action] = list;
                }

                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                new XElement("ControllerBindings",
                    Bindings.OrderBy(b => b.Key).Select(b => new XElement("Binding",
                        new XAttribute("Action", b.Key.ToString()),
                        new XAttribute("Buttons", string.Join(",", b.Value)))))
                    .Save(path);
            }
        }

        /// <summary>How a binding reads on screen: "Button 1 + Button 4" (one-based), or empty.</summary>
        public static string Describe(IEnumerable<int> buttons) =>
            string.Join(" + ", (buttons ?? Enumerable.Empty<int>()).Select(b => "Button " + (b + 1)));

        private static Dictionary<InputAction, int[]> Bindings
        {
            get
            {
                var path = FilePath;
                if (s_Bindings == null || !string.Equals(s_LoadedFrom, path, StringComparison.OrdinalIgnoreCase))
                {
                    s_Bindings = Read(path);
                    s_LoadedFrom = path;
                }

                return s_Bindings;
            }
        }

        private static Dictionary<InputAction, int[]> Read(string path)
        {
            var bindings = new Dictionary<InputAction, int[]>();
            if (!File.Exists(path))
            {
                return bindings;
            }

            foreach (var element in XDocument.Load(path).Root?.Elements("Binding") ?? Enumerable.Empty<XElement>())
            {
                if (Enum.TryParse((string)element.Attribute("Action"), out InputAction action))
                {
                    var buttons = ((string)element.Attribute("Buttons") ?? string.Empty)
                        .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => int.TryParse(s.Trim(), out var b) ? b : -1)
                        .Where(b => b >= 0)
                        .ToArray();
                    if (buttons.Length > 0)
                    {
                        bindings[action] = buttons;
                    }
                }
            }

            return bindings;
        }
    }
}
