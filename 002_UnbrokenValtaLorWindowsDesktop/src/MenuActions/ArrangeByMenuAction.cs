using System;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class ArrangeByMenuAction : MenuActionBase
    {
        private readonly string _ArrangeBy;

        public ArrangeByMenuAction(string arrangeBy)
        {
            _ArrangeBy = arrangeBy;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (!App.MainViewModel.ArrangeBy.Equals(_ArrangeBy))
                {
                    App.MainViewModel.ArrangeBy = _ArrangeBy;
                }
                else
                {
                    App.MainViewModel.ArrangeByDesc = !App.MainViewModel.ArrangeByDesc;
                }
            }
        }
    }
}
