namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Caliburn.Micro;

    /// <summary>
    /// The sidebar's tree of filter values (platforms, categories, playlists, genres, ...) and the look-ups on it.
    /// </summary>
    public static class NodeList
    {
        /// <summary>One value of the sidebar's list; categories and nested playlists hold child nodes.</summary>
        public class Node : PropertyChangedBase
        {
            private bool selected;
            private bool expanded;
            private int? count;

            public Node(string filterType, string backendValue, string uniqueId = null, string displayValue = null)
            {
                FilterType = filterType;
                BackendValue = backendValue;
                UniqueId = uniqueId ?? filterType + ":" + backendValue;
                Value = displayValue ?? backendValue;
            }

            public string FilterType { get; }

            /// <summary>The value the games are filtered by.</summary>
            public string BackendValue { get; }

            /// <summary>The value shown (nested names show their last part).</summary>
            public string Value { get; }

            public string UniqueId { get; }

            public Node Parent { get; private set; }

            public List<Node> Nodes { get; } = new List<Node>();

            public int? Count
            {
                get => count;
                set
                {
                    count = value;
                    NotifyOfPropertyChange(nameof(Count));
                    NotifyOfPropertyChange(nameof(ValueWithCount));
                }
            }

            public string ValueWithCount => count.HasValue ? Value + " (" + count.Value + ")" : Value;

            /// <summary>Whether this is the sidebar's "All" value, which sorts first.</summary>
            public bool IsAll { get; set; }

            public bool Selected
            {
                get => selected;
                set
                {
                    selected = value;
                    NotifyOfPropertyChange(nameof(Selected));
                }
            }

            public bool Expanded
            {
                get => expanded;
                set
                {
                    expanded = value;
                    NotifyOfPropertyChange(nameof(Expanded));
                }
            }

            public void Add(Node child)
            {
                child.Parent = this;
                Nodes.Add(child);
            }

            public override string ToString() => Value;
        }

        /// <summary>The nodes sorted by value at every level, "All" first and the None/Exists values last.</summary>
        public static List<Node> GetSortedNodes(IEnumerable<Node> nodes)
        {
            var noneText = Root.DataManager?.Settings?.SidebarNoneText;
            var existsText = Root.DataManager?.Settings?.SidebarExistsText;
            var sorted = (nodes ?? Enumerable.Empty<Node>())
                .Where(n => n != null)
                .OrderBy(n => n.IsAll ? 0 : n.BackendValue == noneText || n.BackendValue == existsText ? 2 : 1)
                .ThenBy(n => n.Value, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
            foreach (var node in sorted.Where(n => n.Nodes.Count > 0))
            {
                var children = GetSortedNodes(node.Nodes);
                node.Nodes.Clear();
                node.Nodes.AddRange(children);
            }

            return sorted;
        }

        public static Node GetById(IEnumerable<Node> nodes, string uniqueId) => Find(nodes, n => n.UniqueId == uniqueId);

        public static Node GetByValue(IEnumerable<Node> nodes, string backendValue) => Find(nodes, n => n.BackendValue == backendValue);

        /// <summary>All expanded nodes of the tree, at any level.</summary>
        public static IEnumerable<Node> GetExpandedNodes(IEnumerable<Node> nodes) => Flatten(nodes).Where(n => n.Expanded);

        public static void ExpandParents(Node node)
        {
            for (var parent = node?.Parent; parent != null; parent = parent.Parent)
            {
                parent.Expanded = true;
            }
        }

        private static Node Find(IEnumerable<Node> nodes, Func<Node, bool> match) =>
            nodes == null ? null : Flatten(nodes).FirstOrDefault(match);

        private static IEnumerable<Node> Flatten(IEnumerable<Node> nodes)
        {
            foreach (var node in nodes ?? Enumerable.Empty<Node>())
            {
                yield return node;
                foreach (var child in Flatten(node.Nodes))
                {
                    yield return child;
                }
            }
        }
    }
}
