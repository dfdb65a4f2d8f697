// Stand-in for Caliburn.Micro's BindableCollection<T> (Caliburn.Micro is served by no registry here).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Caliburn.Micro;

/// <summary>An observable list whose change notices reach the UI thread, with range adds and removes that notify once.</summary>
public class BindableCollection<T> : ObservableCollection<T>
{
	private bool m_Suspended;

	public BindableCollection()
	{
	}

	public BindableCollection(IEnumerable<T> collection)
		: base(collection)
	{
	}

	/// <summary>Adds the items, then tells once that the list was reset.</summary>
	public virtual void AddRange(IEnumerable<T> items)
	{
		ChangeMany(() =>
		{
			foreach (var item in items.ToList())
				Add(item);
		});
	}

	/// <summary>Removes the items that are in the list, then tells once that the list was reset.</summary>
	public virtual void RemoveRange(IEnumerable<T> items)
	{
		ChangeMany(() =>
		{
			foreach (var item in items.ToList())
				Remove(item);
		});
	}

	private void ChangeMany(System.Action change)
	{
		Execute.OnUIThread(() =>
		{
			m_Suspended = true;
			try
			{
				change();
			}
			finally
			{
				m_Suspended = false;
			}
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		});
	}

	protected override void InsertItem(int index, T item) => Execute.OnUIThread(() => base.InsertItem(index, item));

	protected override void SetItem(int index, T item) => Execute.OnUIThread(() => base.SetItem(index, item));

	protected override void RemoveItem(int index) => Execute.OnUIThread(() => base.RemoveItem(index));

	protected override void MoveItem(int oldIndex, int newIndex) => Execute.OnUIThread(() => base.MoveItem(oldIndex, newIndex));

	protected override void ClearItems() => Execute.OnUIThread(() => base.ClearItems());

	protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
	{
		if (!m_Suspended)
			base.OnCollectionChanged(e);
	}

	protected override void OnPropertyChanged(PropertyChangedEventArgs e)
	{
		if (!m_Suspended)
			base.OnPropertyChanged(e);
	}
}
