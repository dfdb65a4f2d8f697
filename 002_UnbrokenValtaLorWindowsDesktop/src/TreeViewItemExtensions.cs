/*
 * Measures how deeply a TreeViewItem is nested by climbing the WPF visual tree, counting each
 * ancestor TreeViewItem until the owning TreeView is reached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            if ((parent = GetParentTreeViewItem(item)) == null)
            {
                return 0;
            }

            // Recursion adds one per ancestor item: a child of a root item gets 0 from its parent,
            // plus 1, giving 1.
            return GetDepth(parent) + 1;
        }

        private static TreeViewItem GetParentTreeViewItem(object info)
        {
            DependencyObject reference = VisualTreeHelper.GetParent((DependencyObject)info);
            while (!(reference is TreeViewItem))
            {
                if (reference is TreeView)
                {
                    return null;
                }

                if (reference == null)
                {
                    // Reaching the top of the visual tree without meeting a TreeView means the
                    // item is not hosted in one.
                    throw new InvalidOperationException();
                }

                reference = VisualTreeHelper.GetParent(reference);
            }
            return reference as TreeViewItem;
        }
    }
}
