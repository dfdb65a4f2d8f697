// Stand-in for Caliburn.Micro's PropertyChangedBase (Caliburn.Micro is served by no registry here).
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Caliburn.Micro;

/// <summary>Base for objects that tell bindings about changed properties.</summary>
public class PropertyChangedBase : INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>Tells that the named property changed; an empty name means all of them.</summary>
	public virtual void NotifyOfPropertyChange(string propertyName)
	{
		OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>Tells that the property named by the expression (<c>() => Name</c>) changed.</summary>
	public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
	{
		var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
		NotifyOfPropertyChange(((MemberExpression)body).Member.Name);
	}

	/// <summary>Tells that every property may have changed.</summary>
	public void Refresh()
	{
		NotifyOfPropertyChange(string.Empty);
	}

	protected void OnPropertyChanged(PropertyChangedEventArgs e)
	{
		var handler = PropertyChanged;
		if (handler == null)
			return;
		Execute.OnUIThread(() => handler(this, e));
	}
}
