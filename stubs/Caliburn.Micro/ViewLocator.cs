// Stand-in for Caliburn.Micro's ViewLocator (Caliburn.Micro is served by no registry here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro;

/// <summary>Finds and makes the view of a view model: <c>N.ViewModels.FooViewModel</c> is shown by <c>N.Views.FooView</c>, or by the types that added namespace mappings name.</summary>
public static class ViewLocator
{
	private static readonly List<(string Source, string Target, string Suffix)> s_Mappings = new();

	/// <summary>The assemblies searched for view types (set by the bootstrapper), besides the model's own.</summary>
	internal static readonly List<Assembly> Assemblies = new();

	/// <summary>Makes the view of a view type (null when no view type was found).</summary>
	public static Func<Type, UIElement> GetOrCreateViewType = viewType =>
	{
		if (viewType == null || viewType.IsInterface || viewType.IsAbstract || !typeof(UIElement).IsAssignableFrom(viewType))
			return null;
		var view = (UIElement)Activator.CreateInstance(viewType);
		InitializeComponent(view);
		return view;
	};

	/// <summary>Models in <paramref name="nsSource"/> (or below it) get their views from <paramref name="nsTarget"/>, named with <paramref name="viewSuffix"/> in place of "ViewModel".</summary>
	public static void AddSubNamespaceMapping(string nsSource, string nsTarget, string viewSuffix)
	{
		s_Mappings.Add((nsSource, nsTarget, viewSuffix));
	}

	/// <summary>A new view for the model, of the view type its name maps to; a text block saying so when none can be made.</summary>
	public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
	{
		var modelType = model.GetType();
		var viewType = LocateTypeForModelType(modelType);
		var view = GetOrCreateViewType(viewType);
		return view ?? new TextBlock { Text = string.Format(CultureInfo.InvariantCulture, "Cannot find view for {0}.", modelType) };
	}

	/// <summary>Calls the generated InitializeComponent of a XAML view, which loads its markup once.</summary>
	public static void InitializeComponent(object element)
	{
		element?.GetType().GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null)?.Invoke(element, null);
	}

	internal static Type LocateTypeForModelType(Type modelType)
	{
		var assemblies = new[] { modelType.Assembly }.Concat(Assemblies).Distinct().ToList();
		foreach (var name in ViewTypeNames(modelType))
		{
			foreach (var assembly in assemblies)
			{
				var type = assembly.GetType(name, false);
				if (type != null)
					return type;
			}
		}
		return null;
	}

	private static IEnumerable<string> ViewTypeNames(Type modelType)
	{
		var ns = modelType.Namespace ?? string.Empty;
		var name = modelType.Name;
		var backtick = name.IndexOf('`');
		if (backtick >= 0)
			name = name.Substring(0, backtick);

		foreach (var (source, target, suffix) in s_Mappings)
		{
			if (ns == source)
				yield return Join(target, ViewName(name, suffix));
			else if (ns.StartsWith(source + ".", StringComparison.Ordinal))
				yield return Join(target + ns.Substring(source.Length), ViewName(name, suffix));
		}

		// The default convention: a "ViewModels" part of the namespace becomes "Views".
		var parts = ns.Split('.');
		for (var i = parts.Length - 1; i >= 0; i--)
		{
			if (parts[i] == "ViewModels")
			{
				parts[i] = "Views";
				yield return Join(string.Join(".", parts), ViewName(name, "View"));
				break;
			}
		}
		yield return Join(ns, ViewName(name, "View"));
	}

	private static string ViewName(string modelName, string suffix)
	{
		if (modelName.EndsWith("ViewModel", StringComparison.Ordinal))
			return modelName.Substring(0, modelName.Length - "ViewModel".Length) + suffix;
		if (modelName.EndsWith("Model", StringComparison.Ordinal))
			return modelName.Substring(0, modelName.Length - "Model".Length) + suffix;
		return modelName + suffix;
	}

	private static string Join(string ns, string name) => ns.Length == 0 ? name : ns + "." + name;
}
