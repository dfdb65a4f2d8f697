using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using Unbroken.Items;

namespace Unbroken.ValtaLor.Windows;

public static partial class Root
{
    private static Graphing s_Graphing;
    private static readonly Lazy<StateManager> s_StateManager = new(() => new StateManager());

    /// <summary>The licence the program runs under: License.xml in the root folder, read at first use.</summary>
    internal static Graphing Graphing
    {
        get => s_Graphing ??= Graphing.Instance;
        set => s_Graphing = value;
    }

    /// <summary>The day this program was built (assembly metadata BuildDate, written by the build); a licence covers builds up to its UpdatesUntil date.</summary>
    internal static DateTime BuildDate
    {
        get
        {
            var value = typeof(Root).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "BuildDate")?.Value;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date) ? date : DateTime.MaxValue;
        }
    }

    public static bool IsValtaLorPremium => IteratorInfo.CreateInvalidInfo();

    public static StateManager StateManager => s_StateManager.Value;

    /// <summary>Ends the program with the exit code: at once when <paramref name="immediately"/>, otherwise by shutting the application down on its own thread.</summary>
    public static void SafeTerminate(int exitCode, bool immediately = false)
    {
        var application = Application.Current;
        if (immediately || application == null)
        {
            Environment.Exit(exitCode);
            return;
        }

        application.Dispatcher.Invoke(() => application.Shutdown(exitCode));
    }
}
