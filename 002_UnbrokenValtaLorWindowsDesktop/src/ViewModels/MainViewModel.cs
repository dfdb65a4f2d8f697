/*
 * Holds the main window view model's backing state as fields. It adds Win32 interop that tracks
 * when the user drags or resizes the window, and that keeps a maximized window inside its
 * monitor's work area. MoveSizeHook has the shape of a window message hook and sets IsMoving from
 * the move/size loop messages. SetMaxSizeToWorkArea rewrites the MINMAXINFO block that the system
 * passes by pointer, reading the monitor bounds through MonitorFromWindow and GetMonitorInfo. The
 * nested POINT, RECT, MONITORINFO and MINMAXINFO types use sequential layout so their fields line
 * up with the native structures.
 */
using System;
using System.Runtime.InteropServices;

using Caliburn.Micro;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;

using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows;

using Button = System.Windows.Controls.Button;
using Window = System.Windows.Window;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
  public sealed partial class MainViewModel
    : ViewModelBase
    ,IValtaLorMainViewModel
  {
    private ContentViewModelBase m_ContentViewModel;
    private ContentBackgroundViewModel m_ContentBackgroundViewModel;
    private GameDetailsViewModel _GameDetailsViewModel;
    private GameDetailsWindowViewModel _GameDetailsWindowViewModel;

    private Window mainWindow;

    private double _SideBarWidth;
    private double controlsBarHeight;
    private double gameDetailsWidth;
    private double boxSize;

    private bool m_DecoratorConfiguration;
    private bool arrangeByDesc;
    private bool m_MerchantConfiguration;
    private bool _ShowControlsBar;
    private bool showScrollBar;
    private bool m_ShowHiddenGames = false;
    private bool showBrokenGames = false;
    private bool m_ShowGameDetails;
    private bool showSideBar;
    private bool m_GetterConfiguration;
    private bool stateConfiguration;

    private Visibility workingVisibility;
    private Visibility _ProcessingVisibility;
    private Visibility _AchievementScoreVisibility;
    private Button toolsDropDownButton;
    private Button viewDropDownButton;
    private Button _ImageGroupDropDownButton;
    private Button _ArrangeByDropDownButton;
    private Button badgesDropDownButton;
    private Button _MenuDropDownButton;
    private string _ArrangeBy;
    private string advisorConfiguration;
    private string m_AchievementScoreText;

    private GridLength _ProcessingWidth;
    private GridLength m_ProcessingWidthLeft;

    private DateTime lastProcessingWidthChange;
    /// <summary>
    /// Starts at DateTime.MinValue, so it is earlier than any real timestamp it is compared with.
    /// </summary>
    private DateTime _TagConfiguration = DateTime.MinValue;

    private bool m_RequestConfiguration;
    private bool m_ListView;
    private TaskbarItemProgressState m_TaskbarState;

    private string m_TaskbarDescription;

    private double _TaskbarProgress;
    private bool _IsMoving;
    private DateTime m_LastActivationTime;
    private bool _BigBoxOnClose;

    private Guid _PopulationInstance;

    private bool m_LeaveTempFolder;

    private bool optionsOpen;

    /// <summary>
    /// Readonly, so these child view models can be assigned only in a constructor or initializer.
    /// </summary>
    private readonly SideBarViewModel _SideBarViewModel;
    private readonly ControlsViewModel m_ControlsViewModel;
    private readonly WorkingViewModel m_WorkingViewModel;
    private Data.Game gameBeingPlayed;
    private Data.Emulator m_EmulatorBeingRun;

    private string _ExeBeingRun;

    private bool m_SteamBeingRun;

    private string imageGroup;

    private Visibility m_ControlsVisibility;
    private Visibility gameDetailsVisibility;
    private Visibility m_SideBarVisibility;
    private bool m_ShowGameIconsOnHover;
    private bool hideGamesMissingVideos;
    private bool m_HideGamesMissingBoxFrontImage = false;
    private bool _HideGamesMissingScreenshotImage;
    private bool _HideGamesMissingClearLogoImage;
    private bool _HideGamesMissingBackgroundImage;
    private bool _ShowVersions;
    private bool m_AutoPlayMusic;
    private bool m_ShuffleMusic;
    private bool autoPlayVideos;
    private bool showSidebarIcons;

    private double _SideBarGridSplitterWidth;
    private double _ControlsBarGridSplitterHeight;
    private double _GameDetailsGridSplitterWidth;
    private double sideBarMinWidth;
    private double _SideBarMaxWidth;
    private double _GameDetailsMinWidth;
    private double controlsBarMinHeight;
    private Visibility windowBorderVisibility;
    private bool _IsLoaded;
    private Size sizeBeforeCollapse;

    /// <summary>
    /// Returns a handle to a display monitor for the window, or zero when no monitor matches the
    /// flag.
    /// </summary>
    [DllImport("User32", EntryPoint = "MonitorFromWindow")]
    internal static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

    /// <summary>
    /// Leaves handled false and returns zero, so the window still processes both messages normally
    /// after IsMoving is updated.
    /// </summary>
    private IntPtr MoveSizeHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      // 561 is WM_ENTERSIZEMOVE and 562 is WM_EXITSIZEMOVE, so IsMoving is true only while a drag
      // or resize loop runs.
      if (msg == 561)
        IsMoving = true;
      else if (msg == 562)
        IsMoving = false;

      return IntPtr.Zero;
    }

    [DllImport("User32", EntryPoint = "GetMonitorInfo")]
    internal static extern bool GetMonitorInfo(IntPtr monitor, MONITORINFO info);

    // WM_GETMINMAXINFO: a maximized borderless window fills the work area of its monitor, not the whole screen
    private static void SetMaxSizeToWorkArea(IntPtr hwnd, IntPtr lParam)
    {
      // The structure is copied out of native memory, edited, and written back by StructureToPtr
      // at the end; changing mmi alone would not reach the system.
      var mmi = (MINMAXINFO) Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
      // Flag 2 is MONITOR_DEFAULTTONEAREST, so a window spanning monitors gets the one it overlaps
      // most. When the handle is zero, mmi is written back unchanged.
      var monitor = MonitorFromWindow(hwnd, 2);
      if (monitor != IntPtr.Zero)
      {
        var info = new MONITORINFO();
        // MONITORINFO is a class, so it is passed by reference and filled in place.
        GetMonitorInfo(monitor, info);
        var work = info.rcWork;
        var screen = info.rcMonitor;
        // The maximize position is relative to the monitor's origin, so it is the work area's
        // offset inside the monitor. Example: monitor (0,0)-(1920,1080) with work area
        // (0,0)-(1920,1040) gives position (0,0) and size 1920x1040.
        mmi.ptMaxPosition.x = Math.Abs(work.left - screen.left);
        mmi.ptMaxPosition.y = Math.Abs(work.top - screen.top);
        mmi.ptMaxSize.x = Math.Abs(work.right - work.left);
        mmi.ptMaxSize.y = Math.Abs(work.bottom - work.top);
      }
      Marshal.StructureToPtr(mmi, lParam, true);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
      public int x;
      public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class MONITORINFO
    {
      /// <summary>
      /// GetMonitorInfo needs cbSize set to the structure size before the call; this initializer
      /// sets it for every new instance.
      /// </summary>
      public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
      public RECT rcMonitor;
      public RECT rcWork;
      public int dwFlags;
    }

    /// <summary>
    /// Field order matches the native MINMAXINFO; only ptMaxPosition and ptMaxSize are changed by
    /// SetMaxSizeToWorkArea.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    };
  }
}
