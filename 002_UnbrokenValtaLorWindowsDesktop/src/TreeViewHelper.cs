namespace Unbroken.ValtaLor.Windows.Desktop
{
    using System.Windows.Controls;

    /// <summary>Finds the item of a tree view that shows a data item.</summary>
    public static class TreeViewHelper
    {
        /// <summary>
        /// The tree view item (among the created ones: the top level and the expanded branches) whose data is
        /// <paramref name="item"/>, brought into view; null when none shows it.
        /// </summary>
        public static TreeViewItem GetTreeViewItem(ItemsControl container, object item)
        {
            if (container == null || item == null)
            {
                return null;
            }

            container.UpdateLayout();
            if (container.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem direct)
            {
                direct.BringIntoView();
                return direct;
            }

            foreach (var child in container.Items)
            {
                if (container.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem childItem && childItem.IsExpanded)
                {
                    var found = GetTreeViewItem(childItem, item);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }
    }
}
