// Stand-in for Caliburn.Micro's BootstrapperBase (Caliburn.Micro is served by no registry here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro;

/// <summary>Starts the program: hooks the application's start-up, knows the assemblies that hold the views, opens the root window.</summary>
public class BootstrapperBase
{
	private readonly bool m_UseApplication;
	private bool m_Initialized;

	protected BootstrapperBase(bool useApplication)
	{
		m_UseApplication = useApplication;
	}

	/// <summary>Records the assemblies to search for views, sets how instances are made and, with an application, runs <see cref="OnStartup"/> when it starts.</summary>
	public void Initialize()
	{
		if (m_Initialized)
			return;
		m_Initialized = true;

		ViewLocator.Assemblies.Clear();
		ViewLocator.Assemblies.AddRange(SelectAssemblies().Where(a => a != null).Distinct());
		IoC.GetAllInstances = GetAllInstances;

		if (m_UseApplication && Application.Current != null)
			Application.Current.Startup += OnStartup;
	}

	/// <summary>The assemblies that hold the views; by default the one of the derived bootstrapper.</summary>
	protected virtual IEnumerable<Assembly> SelectAssemblies()
	{
		return new[] { GetType().Assembly };
	}

	/// <summary>Makes one instance of a concrete type that has a parameterless constructor.</summary>
	protected virtual IEnumerable<object> GetAllInstances(Type service)
	{
		if (service.IsAbstract || service.IsInterface || service.GetConstructor(Type.EmptyTypes) == null)
			return Array.Empty<object>();
		return new[] { Activator.CreateInstance(service) };
	}

	protected virtual void OnStartup(object sender, StartupEventArgs e)
	{
	}

	/// <summary>Makes the view model and shows its view as the application's main window.</summary>
	protected void DisplayRootViewFor<TViewModel>()
	{
		var viewModel = IoC.GetAllInstances(typeof(TViewModel)).FirstOrDefault() ?? Activator.CreateInstance(typeof(TViewModel));
		new WindowManager().ShowWindow(viewModel);
	}
}
