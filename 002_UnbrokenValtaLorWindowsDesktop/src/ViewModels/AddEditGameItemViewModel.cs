/*
 * A node in a tree of the add/edit game pages: each node pairs a display text with the page view
 * model it opens and a list of child nodes. Selection and expansion are the only mutable state,
 * and both raise change notifications so a bound tree view can follow them.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public class AddEditGameItemViewModel : ViewModelBase
  {
    #region Members

    private bool isSelected;

    private bool isExpanded;

    private readonly string text;

    private readonly AddEditGamePageViewModelBase pageViewModel;

    private readonly List<AddEditGameItemViewModel> items;

    #endregion

    #region Properties

    public string Text => this.text;

    public AddEditGamePageViewModelBase PageViewModel => this.pageViewModel;

    public List<AddEditGameItemViewModel> Items => this.items;

    public bool IsSelected
    {
      get => this.isSelected;
      set
      {
        // Notifies only on a real change, so setting the same value again raises no event.
        if(value == this.isSelected)
          return;
        this.isSelected = value;
        this.NotifyOfPropertyChange(() => this.IsSelected);
      }
    }

    public bool IsExpanded
    {
      get => this.isExpanded;
      set
      {
        if(value == this.isExpanded)
          return;
        this.isExpanded = value;
        this.NotifyOfPropertyChange(() => this.IsExpanded);
      }
    }

    #endregion

    #region Constructors

    public AddEditGameItemViewModel(string text, AddEditGamePageViewModelBase pageViewModel,
      List<AddEditGameItemViewModel> children, bool isSelected = false)
    {
      this.text = text;
      this.pageViewModel = pageViewModel;
      // Keeps the caller's list object itself, so entries added to it later also show up under
      // this node.
      this.items = children;
      this.IsSelected = isSelected;
      // Every node starts expanded, so the full tree is visible when the form opens.
      this.IsExpanded = true;
    }

    #endregion
  }
}
