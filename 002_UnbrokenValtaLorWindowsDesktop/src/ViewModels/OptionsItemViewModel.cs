/*
 * One node of the options tree: a label, the page it opens and its child nodes, with selection and
 * expansion that raise change notifications.
 */
using System.Collections.Generic;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsItemViewModel : ViewModelBase
    {
        private bool _selected;
        private bool _expanded;
        private readonly string m_text;
        private readonly OptionsPageViewModelBase m_pageViewModel;
        private readonly List<OptionsItemViewModel> m_children;

        public OptionsItemViewModel(string text, OptionsPageViewModelBase pageViewModel,
            List<OptionsItemViewModel> children, bool isSelected = false)
        {
            m_text = text;
            m_pageViewModel = pageViewModel;
            // The list is stored by reference, so changes the caller makes to it later show up in
            // Items.
            m_children = children;
            IsSelected = isSelected;
            // Every node starts expanded, whatever the caller passes.
            IsExpanded = true;
        }

        /// <summary>
        /// Leaf constructor: it passes an empty list, so Items is never null for leaves.
        /// </summary>
        public OptionsItemViewModel(string text, OptionsPageViewModelBase pageViewModel)
            : this(text, pageViewModel, new List<OptionsItemViewModel>())
        {
        }

        public string Text => m_text;
       
        public OptionsPageViewModelBase PageViewModel => m_pageViewModel;

        public List<OptionsItemViewModel> Items => m_children;

        public bool IsSelected
        {
            get => _selected;
            set
            {
                // Notification is raised only when the value actually changes.
                if (value == _selected) return;
                _selected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        public bool IsExpanded
        {
            get => _expanded;
            set
            {
                if (value == _expanded) return;
                _expanded = value;
                NotifyOfPropertyChange(() => IsExpanded);
            }
        }
    }
}
