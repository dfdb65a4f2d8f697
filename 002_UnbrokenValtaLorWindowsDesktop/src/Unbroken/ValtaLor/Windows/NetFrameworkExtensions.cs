using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// Members of newer .NET that the code calls and .NET Framework 4.8 lacks, written once here
    /// (the namespace is seen by every file under Unbroken.ValtaLor.Windows).
    /// </summary>
    public static class NetFrameworkExtensions
    {
        private const StringSplitOptions TrimEntriesOption = (StringSplitOptions)2;

        private static readonly ConditionalWeakTable<ProcessStartInfo, ArgumentCollection> ArgumentLists =
            new ConditionalWeakTable<ProcessStartInfo, ArgumentCollection>();

        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                return false;
            }
            dictionary.Add(key, value);
            return true;
        }

        public static bool Remove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue value)
        {
            if (dictionary.TryGetValue(key, out value))
            {
                dictionary.Remove(key);
                return true;
            }
            return false;
        }

        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        public static bool Contains(this string text, string value, StringComparison comparisonType)
        {
            return text.IndexOf(value, comparisonType) >= 0;
        }

        public static string[] Split(this string text, char separator, StringSplitOptions options = StringSplitOptions.None)
        {
            return text.Split(separator, int.MaxValue, options);
        }

        public static string[] Split(this string text, char separator, int count, StringSplitOptions options = StringSplitOptions.None)
        {
            if ((options & TrimEntriesOption) == 0)
            {
                return text.Split(new[] { separator }, count, options);
            }

            var parts = text.Split(new[] { separator }, count, StringSplitOptions.None).Select(part => part.Trim());
            if ((options & StringSplitOptions.RemoveEmptyEntries) != 0)
            {
                parts = parts.Where(part => part.Length > 0);
            }
            return parts.ToArray();
        }

        public static bool TryGetValue(this GroupCollection groups, string key, out Group value)
        {
            value = groups[key];
            return value.Success || value.Name == key;
        }

        extension(StringSplitOptions)
        {
            /// <summary>Trims each substring (value 2, as in newer .NET); honoured by the Split extensions above.</summary>
            public static StringSplitOptions TrimEntries => TrimEntriesOption;
        }

        extension(Path)
        {
            public static string GetRelativePath(string relativeTo, string path)
            {
                var comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                var fromPath = Path.GetFullPath(relativeTo);
                var toPath = Path.GetFullPath(path);
                if (!string.Equals(Path.GetPathRoot(fromPath), Path.GetPathRoot(toPath), comparison))
                {
                    return toPath;
                }

                var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                var fromParts = fromPath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                var toParts = toPath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                var common = 0;
                while (common < fromParts.Length && common < toParts.Length
                    && string.Equals(fromParts[common], toParts[common], comparison))
                {
                    common++;
                }

                var parts = Enumerable.Repeat("..", fromParts.Length - common).Concat(toParts.Skip(common)).ToArray();
                return parts.Length == 0 ? "." : string.Join(Path.DirectorySeparatorChar.ToString(), parts);
            }
        }

        extension(ProcessStartInfo startInfo)
        {
            /// <summary>Arguments one by one; each change rewrites <see cref="ProcessStartInfo.Arguments"/> with Windows quoting.</summary>
            public Collection<string> ArgumentList => ArgumentLists.GetValue(startInfo, info => new ArgumentCollection(info));
        }

        private sealed class ArgumentCollection : Collection<string>
        {
            private readonly ProcessStartInfo _startInfo;

            public ArgumentCollection(ProcessStartInfo startInfo)
            {
                _startInfo = startInfo;
            }

            protected override void InsertItem(int index, string item)
            {
                base.InsertItem(index, item ?? throw new ArgumentNullException(nameof(item)));
                Update();
            }

            protected override void SetItem(int index, string item)
            {
                base.SetItem(index, item ?? throw new ArgumentNullException(nameof(item)));
                Update();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                Update();
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                Update();
            }

            private void Update()
            {
                var builder = new StringBuilder();
                foreach (var argument in this)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(' ');
                    }
                    AppendQuoted(builder, argument);
                }
                _startInfo.Arguments = builder.ToString();
            }

            // The quoting that the Windows C runtime parses back into the same argument.
            private static void AppendQuoted(StringBuilder builder, string argument)
            {
                if (argument.Length > 0 && !argument.Any(c => char.IsWhiteSpace(c) || c == '"'))
                {
                    builder.Append(argument);
                    return;
                }

                builder.Append('"');
                var backslashes = 0;
                foreach (var c in argument)
                {
                    if (c == '\\')
                    {
                        backslashes++;
                        continue;
                    }
                    if (c == '"')
                    {
                        builder.Append('\\', backslashes * 2 + 1);
                    }
                    else
                    {
                        builder.Append('\\', backslashes);
                    }
                    builder.Append(c);
                    backslashes = 0;
                }
                builder.Append('\\', backslashes * 2);
                builder.Append('"');
            }
        }
    }
}
