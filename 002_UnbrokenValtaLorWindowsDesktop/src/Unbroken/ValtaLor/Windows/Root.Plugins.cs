using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// The plugins: classes of the assemblies in the program's Plugins folder (and its sub-folders) that implement the plugin
    /// interfaces, made once each and kept by their type's full name.
    /// </summary>
    public static partial class Root
    {
        private static readonly Lazy<List<object>> s_Plugins = new Lazy<List<object>>(() => LoadPlugins(PluginsFolder));

        public static string PluginsFolder => Path.Combine(NamingHelper.RootFolder, "Plugins");

        public static Dictionary<string, IGameLaunchingPlugin> GameLaunchingPlugins => GetPlugins<IGameLaunchingPlugin>();

        public static Dictionary<string, IGameBadge> GameBadgePlugins => GetPlugins<IGameBadge>();

        public static Dictionary<string, ISystemEventsPlugin> SystemEventsPlugins => GetPlugins<ISystemEventsPlugin>();

        public static Dictionary<string, IGameMenuItemPlugin> GameMenuItemPlugins => GetPlugins<IGameMenuItemPlugin>();

        /// <summary>Every plugin made from the Plugins folder.</summary>
        public static IReadOnlyList<object> LoadedPlugins => s_Plugins.Value;

        private static Dictionary<string, T> GetPlugins<T>() where T : class
        {
            return s_Plugins.Value.OfType<T>().ToDictionary(p => p.GetType().FullName, p => p);
        }

        public static List<object> LoadPlugins(string folder)
        {
            var plugins = new List<object>();
            if (!Directory.Exists(folder))
                return plugins;

            var pluginInterfaces = new[] { typeof(IGameLaunchingPlugin), typeof(IGameBadge), typeof(ISystemEventsPlugin), typeof(IGameMenuItemPlugin), typeof(EmulatorPlugin) };
            foreach (var file in Directory.GetFiles(folder, "*.dll", SearchOption.AllDirectories))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                catch (Exception ex)
                {
                    // Not a .NET assembly, or built for another runtime
                    Logging.PublishIgnoredException(ex);
                    continue;
                }

                foreach (var type in types)
                {
                    if (!type.IsClass || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null ||
                        !pluginInterfaces.Any(i => i.IsAssignableFrom(type)) || plugins.Any(p => p.GetType().FullName == type.FullName))
                        continue;
                    try
                    {
                        plugins.Add(Activator.CreateInstance(type));
                    }
                    catch (Exception ex)
                    {
                        Logging.PublishIgnoredException(ex);
                    }
                }
            }
            return plugins;
        }
    }
}
