/*
 * Toggles one data grid column from its menu item and saves the set of visible columns to the
 * settings.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	public class ShowListContentGridColumnMenuAction : MenuActionBase
	{
		private DataGrid DataGrid;
		private DataGridColumn Column;
		private MenuItem MenuItem;

		public ShowListContentGridColumnMenuAction(DataGrid dataGrid, DataGridColumn dataGridColumn, MenuItem menuItem)
		{
			DataGrid = dataGrid;
			Column = dataGridColumn;
			MenuItem = menuItem;
		}

		public override void OnSelect()
		{
			using (new WaitCursor())
			{
				// The menu check state is flipped first and the column's visibility follows it, so
				// the two stay in step.
				MenuItem.IsChecked = !MenuItem.IsChecked;
				Column.Visibility = MenuItem.IsChecked ? Visibility.Visible : Visibility.Collapsed;
				SaveVisibleColumns();
			}
		}

		private void SaveVisibleColumns()
		{
			var input = "";
			// Builds a comma list of the visible columns' DisplayIndex values in display order.
			// With indices 0, 1 and 2 and column 1 collapsed, the result is 0,2. With no column
			// visible, it stays empty.
			foreach (var dataGridColumn in DataGrid.Columns.OrderBy(c => c.DisplayIndex))
			{
				if (dataGridColumn.Visibility == Visibility.Visible)
				{
					input = input + dataGridColumn.DisplayIndex + ",";
				}
			}
			if (input.Length > 0)
			{
				input = input.Substring(0, input.Length - 1);
			}

			Root.DataManager.Settings.ListViewVisibleColumnIndexPriorities = input;
			Root.DataManager.Save(false);
		}
	}
}
