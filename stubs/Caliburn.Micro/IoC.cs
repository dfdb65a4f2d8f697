// Stand-in for Caliburn.Micro's IoC (Caliburn.Micro is served by no registry here).
using System;
using System.Collections.Generic;

namespace Caliburn.Micro;

/// <summary>Where the framework asks for instances of a type; the bootstrapper sets how they are made.</summary>
public static class IoC
{
	/// <summary>Returns the instances known for a type.</summary>
	public static Func<Type, IEnumerable<object>> GetAllInstances = type => Array.Empty<object>();
}
