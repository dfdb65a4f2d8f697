using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests
{
    public class ListViewColumnsTests
    {
        [Fact]
        public void TheShownColumnsAreTheIndexesTheColumnMenuSaved()
        {
            // ShowListContentGridColumnMenuAction saves the shown columns' indexes joined by commas; nothing saved leaves the view's own columns.
            Assert.Equal(new[] { 0, 3, 12 }, ListViewColumns.GetVisibleIndexes("0,3,12"));
            Assert.Null(ListViewColumns.GetVisibleIndexes(null));
            Assert.Null(ListViewColumns.GetVisibleIndexes(""));
        }
    }
}
