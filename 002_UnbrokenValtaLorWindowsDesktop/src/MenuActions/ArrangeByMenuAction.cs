using System;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ArrangeByMenuAction : MenuActionBase
    {
        private readonly string _ComparatorBridge;

        public ArrangeByMenuAction(string arrangeBy)
        {
            _ComparatorBridge = arrangeBy;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (!App.MainViewModel.ArrangeBy.Equals(_ComparatorBridge))
                {
                    App.MainViewModel.ArrangeBy = _ComparatorBridge;
                }
                else
                {
                    App.MainViewModel.ArrangeByDesc = !App.MainViewModel.ArrangeByDesc;
                }
            }
        }
    }
}
