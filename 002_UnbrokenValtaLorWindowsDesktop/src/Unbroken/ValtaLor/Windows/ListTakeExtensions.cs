using System;
using System.Collections.Generic;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// The bag-style Take/TryTake that the code calls on a game's lists (alternate names, custom fields),
    /// which the data model keeps as plain lists.
    /// </summary>
    public static class ListTakeExtensions
    {
        /// <summary>Removes and returns the last item; throws when the list is empty.</summary>
        public static T Take<T>(this List<T> list)
        {
            if (!list.TryTake(out var item))
            {
                throw new InvalidOperationException("The list is empty.");
            }
            return item;
        }

        /// <summary>Removes the last item into <paramref name="item"/>; false when the list is empty.</summary>
        public static bool TryTake<T>(this List<T> list, out T item)
        {
            if (list.Count == 0)
            {
                item = default;
                return false;
            }
            item = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return true;
        }
    }
}
