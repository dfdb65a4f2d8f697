using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.Views
{
    public partial class OptionsView : Window
    {
        private readonly Dictionary<OptionsPageViewModelBase, UIElement> _pageViews = new Dictionary<OptionsPageViewModelBase, UIElement>();
        private OptionsViewModel _viewModel;

        public OptionsView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (_viewModel != null)
                    _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                _viewModel = DataContext as OptionsViewModel;
                if (_viewModel != null)
                    _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                ShowPage();
            };
            // the dialog's pages stop listening to each other's static events (achievement scans, warnings) once it is closed
            Closed += (sender, e) => _viewModel?.Dispose();
        }

        private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _viewModel?.OnSelectedItemChanged(e);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OptionsViewModel.SelectedOptionsPageViewModel))
                ShowPage();
        }

        // Each page gets its view once (found by name like any Caliburn view) and keeps it while the window is open.
        private void ShowPage()
        {
            var page = _viewModel?.SelectedOptionsPageViewModel;
            if (page == null)
            {
                PageHost.Content = null;
                return;
            }

            if (!_pageViews.TryGetValue(page, out var view))
            {
                view = ViewLocator.LocateForModel(page, PageHost, null);
                ViewModelBinder.Bind(page, view, null);
                _pageViews[page] = view;
            }

            PageHost.Content = view;
        }
    }
}
