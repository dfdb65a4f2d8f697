using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The games as a list (one row per game with its fields); the columns shown are the ones the settings keep,
    /// chosen in the menu of the column headers.
    /// </summary>
    public class ListContentViewModel : ContentViewModelBase
    {
        public ListContentViewModel(bool showScrollBar, bool showLogo)
            : base(showScrollBar, showLogo)
        {
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if ((view as FrameworkElement)?.FindName("Items") is not DataGrid dataGrid)
            {
                return;
            }

            // The grid keeps rows only for the games on screen, and the row style hands the selection only to those:
            // each game the grid selects or deselects (a click, a Shift range, Ctrl+A) takes it, whether or not it has a row.
            dataGrid.SelectionChanged += (s, e) =>
            {
                foreach (var item in e.RemovedItems.OfType<ItemViewModelBase>())
                {
                    item.IsSelected = false;
                }

                foreach (var item in e.AddedItems.OfType<ItemViewModelBase>())
                {
                    item.IsSelected = true;
                }
            };

            // A list filled before the view or refilled (Populate) brings its games selected as they were; the grid takes the whole
            // selection, not only the rows it has on screen, so the next click or range deselects the games scrolled out of view as well.
            void SelectInGridLater() => dataGrid.Dispatcher.BeginInvoke(new Action(() => SelectInGrid(dataGrid)), DispatcherPriority.Loaded);
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Items))
                {
                    SelectInGridLater();
                }
            };
            SelectInGridLater();

            var visible = ListViewColumns.GetVisibleIndexes(Root.DataManager.Settings.ListViewVisibleColumnIndexPriorities);
            if (visible == null)
            {
                return;
            }

            for (var i = 0; i < dataGrid.Columns.Count; i++)
            {
                dataGrid.Columns[i].Visibility = visible.Contains(i) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        protected override ItemViewModelBase CreateItem(Game game, bool selected) => new ListItemViewModel(game, selected);

        /// <summary>On a column header, the menu of the columns (each shown or not); elsewhere the base's menu.</summary>
        protected override ContextMenu GetContextMenu(ItemsControl items, DependencyObject source)
        {
            for (var element = source; element != null && element != items; element = element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                if (element is DataGridColumnHeader && items is DataGrid dataGrid)
                {
                    return GetColumnMenu(dataGrid);
                }
            }

            return base.GetContextMenu(items, source);
        }

        private static ContextMenu GetColumnMenu(DataGrid dataGrid)
        {
            var menu = new ContextMenu();
            foreach (var column in dataGrid.Columns)
            {
                var header = column.Header as string ?? (column.Header as Panel)?.Children.OfType<TextBlock>().FirstOrDefault()?.Text;
                var item = AddMenuItem(menu, header, isChecked: column.Visibility == Visibility.Visible);
                item.Click += (s, e) => new ShowListContentGridColumnMenuAction(dataGrid, column, item).OnSelect();
            }

            return menu;
        }

        /// <summary>Adds to the grid's selection the selected games it doesn't hold (all of them at once when every game is selected).</summary>
        private void SelectInGrid(DataGrid dataGrid)
        {
            var selected = SelectedItems;
            if (dataGrid.ItemsSource != Items || selected.Count == 0)
            {
                return;
            }

            if (selected.Count == Items.Count)
            {
                dataGrid.SelectAll();
                return;
            }

            var known = new HashSet<object>(dataGrid.SelectedItems.Cast<object>());
            foreach (var item in selected.Where(i => !known.Contains(i)))
            {
                dataGrid.SelectedItems.Add(item);
            }
        }
    }
}
