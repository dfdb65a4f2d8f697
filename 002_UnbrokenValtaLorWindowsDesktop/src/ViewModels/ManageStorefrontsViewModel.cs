/*
 * Backs a dialog that lists several storefronts, lets the user log each one in or out, and picks
 * an automatic-import mode per storefront. The constructor reads the stored settings and each
 * integration's current login state once, then builds one Storefront per store with log-in and
 * log-out delegates, a delegate that writes its import setting, and three StorefrontOption entries
 * whose availability follows that store's IsLoggedIn. Clicking a storefront's button runs its
 * command, which queues the matching delegate and stores the returned flag in IsLoggedIn; that
 * setter then re-announces the dependent brushes, labels and option states. The import choices and
 * the global auto-import flag are written back to settings only when the attached window closes,
 * so AttachView must be given the window for those choices to persist.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using CefSharp;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Integrations.Amazon;
using Unbroken.ValtaLor.Windows.Integrations.Ea;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Integrations.Uplay;
using Unbroken.ValtaLor.Windows.Integrations.Xbox;
using Graphics = Unbroken.ValtaLor.Windows.Properties.GraphicPaths;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// Each Log* helper below returns the login state the storefront should show afterwards; every
/// log-out helper returns false unconditionally, so the row always flips to logged out regardless
/// of what the cleanup did.
/// </summary>
public class ManageStorefrontsViewModel : ViewModelBase
{
    /// <summary>
    /// Window this view model is attached to; kept so the Closed handler can be detached when a new
    /// view is attached.
    /// </summary>
    private System.Windows.Window _window;
    private bool _enableAutoImports;
    /// <summary>
    /// Filled once in the constructor, one entry per storefront, in the order the rows are shown.
    /// </summary>
    private BindableCollection<Storefront> _storefronts;
    /// <summary>
    /// Runs the integration's login flow, then asks the integration again instead of trusting the
    /// flow, so a cancelled login leaves the row logged out.
    /// </summary>
    private static bool LogInAmazon()
    {
        Unbroken.ValtaLor.Windows.Integrations.Amazon.AmazonAccount.Login();
        bool result;
        return global::Unbroken.ValtaLor.Windows.Integrations.Amazon.AmazonAccount.GetIsUserLoggedIn(out result);
    }
    private static bool LogOutAmazon()
    {
        using ICookieManager val = Cef.GetGlobalCookieManager();
        // Deletes the browser cookies for the storefront's domain so the next login prompts again,
        // then drops the stored token; the cookie manager is disposed when the using scope ends.
        CookieDestroyer.DeleteDomainCookies(val, ".amazon.com");
        Unbroken.ValtaLor.Windows.Integrations.Amazon.AmazonAccount.ClearToken();
        return false;
    }
    /// <summary>
    /// Same pattern as the other account logins: run the login, then return the integration's own
    /// answer to whether a session now exists.
    /// </summary>
    private static bool LogInEa()
    {
        Unbroken.ValtaLor.Windows.Integrations.Ea.EaAccount.Login();
        bool result;
        return global::Unbroken.ValtaLor.Windows.Integrations.Ea.EaAccount.IsLoggedIn(out result);
    }
    private static bool LogOutEa()
    {
        using ICookieManager val = Cef.GetGlobalCookieManager();
        // Several domains are cleared because the sign-in session can sit on any of them; leaving
        // one would let the embedded browser skip the login page next time.
        CookieDestroyer.DeleteDomainCookies(val, ".origin.com");
        CookieDestroyer.DeleteDomainCookies(val, "signin.ea.com");
        CookieDestroyer.DeleteDomainCookies(val, "accounts.ea.com");
        CookieDestroyer.DeleteDomainCookies(val, ".ea.com");
        Unbroken.ValtaLor.Windows.Integrations.Ea.EaAccount.Logout();
        return false;
    }
    private static bool LogInEpic()
    {
        // A fresh account object performs the login, but the result is read through the static
        // Epic.IsLoggedIn check, which is also what the constructor uses for the initial state.
        new EpicAccount().Login();
        bool result;
        return Epic.IsLoggedIn(out result);
    }
    private static bool LogOutEpic()
    {
        using ICookieManager val = Cef.GetGlobalCookieManager();
        CookieDestroyer.DeleteDomainCookies(val, ".epicgames.com");
        CookieDestroyer.DeleteDomainCookies(val, ".unrealengine.com");
        // Clearing the stored token is what makes Epic.IsLoggedIn report false when the dialog is
        // next opened.
        Root.DataManager.Settings.EpicToken = null;
        return false;
    }
    /// <summary>
    /// Shows a credentials dialog and derives success from settings afterwards: login counts as
    /// done only if a non-blank profile name was stored after the dialog call.
    /// </summary>
    private static bool LogInGog()
    {
        Threading.Invoke(delegate
        {
            GogCredentialsPopupViewModel viewModel = new GogCredentialsPopupViewModel();
            new WindowManager().ShowDialog(viewModel);
        }, DispatcherPriority.Input);
        return !string.IsNullOrWhiteSpace(Root.DataManager.Settings.GogProfileName);
    }
    private static bool LogOutGog()
    {
        // An empty name is treated as logged out both here and by the constructor's
        // IsNullOrWhiteSpace check.
        Root.DataManager.Settings.GogProfileName = string.Empty;
        return false;
    }
    private static bool LogInSteam()
    {
        // The dialog is shown through Threading.Invoke at Input priority; the settings read below
        // must come after this call so it can see what the dialog stored.
        Threading.Invoke(delegate
        {
            SteamCredentialsPopupViewModel viewModel = new SteamCredentialsPopupViewModel();
            new WindowManager().ShowDialog(viewModel);
        }, DispatcherPriority.Input);
        // Both an API key and a user name must be non-blank; for example a stored key with a blank
        // name still returns false, matching the constructor's check.
        if (!string.IsNullOrWhiteSpace(Root.DataManager.Settings.SteamApiKey))
        {
            return !string.IsNullOrWhiteSpace(Root.DataManager.Settings.SteamUserName);
        }
        return false;
    }
    private static bool LogOutSteam()
    {
        // Clearing both values makes the constructor's two-part check fail on the next open.
        Root.DataManager.Settings.SteamApiKey = string.Empty;
        Root.DataManager.Settings.SteamUserName = string.Empty;
        return false;
    }
    private static bool LogInXbox()
    {
        // The async login and the follow-up check are both blocked on with
        // GetAwaiter().GetResult(), so the caller waits until both finish and any exception
        // surfaces directly rather than wrapped.
        global::Unbroken.ValtaLor.Windows.Integrations.Xbox.XboxAccountClient.Login().GetAwaiter().GetResult();
        return global::Unbroken.ValtaLor.Windows.Integrations.Xbox.XboxAccountClient.GetIsUserLoggedIn().GetAwaiter().GetResult();
    }
    private static bool LogOutXbox()
    {
        using ICookieManager val = Cef.GetGlobalCookieManager();
        // Every sign-in domain that may hold the session is cleared, including the bare host and
        // its dotted form, before both stored tokens are dropped.
        CookieDestroyer.DeleteDomainCookies(val, ".live.com");
        CookieDestroyer.DeleteDomainCookies(val, ".xboxlive.com");
        CookieDestroyer.DeleteDomainCookies(val, ".xbox.com");
        CookieDestroyer.DeleteDomainCookies(val, ".microsoft.com");
        CookieDestroyer.DeleteDomainCookies(val, ".login.live.com");
        CookieDestroyer.DeleteDomainCookies(val, "login.live.com");
        Root.DataManager.Settings.XboxAuthToken = null;
        Root.DataManager.Settings.XboxLoginToken = null;
        return false;
    }
    public string CloseLabel => Strings.LabelCloseBare;
    public string Description => Strings.MessageLogIntoStorefrontsToEnableFeatures;
    /// <summary>
    /// Holds the checkbox state in memory only; it is copied to settings in OnWindowClosed.
    /// </summary>
    public bool EnableAutoImports
    {
        get
        {
            return _enableAutoImports;
        }
        set
        {
            _enableAutoImports = value;
        }
    }
    public string EnableImportsDescription => Strings.MessageEnableAutomaticImports;
    public string EnableImportsLabel => Strings.LabelEnableAutomaticImportsOnStartup;
    /// <summary>
    /// Setter raises no change notification, so the collection is expected to be assigned before
    /// the view binds.
    /// </summary>
    public BindableCollection<Storefront> Storefronts
    {
        get
        {
            return _storefronts;
        }
        set
        {
            _storefronts = value;
        }
    }
    /// <summary>
    /// Builds every storefront row from current state. The Xbox check below blocks synchronously,
    /// so constructing this view model waits on that call.
    /// </summary>
    public ManageStorefrontsViewModel()
    {
        // A stored null means the user never chose, and it is treated as enabled.
        bool enableAutoImports = Root.DataManager.Settings.EnableAutomatedImports ?? true;
        EnableAutoImports = enableAutoImports;
        Storefronts = new BindableCollection<Storefront>();
        bool result;
        // Initial login state is asked of the integration itself rather than cached settings, so
        // the row reflects the session as it stands now.
        bool isInstalled = global::Unbroken.ValtaLor.Windows.Integrations.Amazon.AmazonAccount.GetIsUserLoggedIn(out result);
        Storefront amazon = new Storefront(isInstalled, LogInAmazon, LogOutAmazon, delegate(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting)
        {
            Root.DataManager.Settings.AmazonAutoImport = setting;
        })
        {
            Name = Strings.ValueAmazonGames,
            Path = Graphics.AmazonIcon,
            ButtonTooltip = Strings.TooltipAmazonAutoImportLogin
        };
        amazon.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.None, Strings.ValueNone, isEnabled: true));
        amazon.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames, Strings.ValueInstalledGames, isEnabled: true));
        // The enable check captures the amazon local itself, so it reads the live IsLoggedIn each
        // time the option asks and follows later log-ins and log-outs.
        amazon.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.AllGames, Strings.ValueAllGamesParensRequiresLogin, () => amazon.IsLoggedIn));
        // If no option matches the stored value, SelectedOption stays null and ApplySetting later
        // writes InstalledGames for this store.
        amazon.SelectedOption = amazon.Options.FirstOrDefault((StorefrontOption o) => o.SettingValue == Root.DataManager.Settings.AmazonAutoImport);
        Storefronts!.Add(amazon);
        bool isInstalled2 = global::Unbroken.ValtaLor.Windows.Integrations.Ea.EaAccount.IsLoggedIn(out result);
        Storefront ea = new Storefront(isInstalled2, LogInEa, LogOutEa, delegate(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting)
        {
            Root.DataManager.Settings.EaAutoImport = setting;
        })
        {
            Name = Strings.ValueEa,
            Path = Graphics.EaIcon,
            ButtonTooltip = Strings.TooltipEaAutoImportLogin
        };
        ea.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.None, Strings.ValueNone, isEnabled: true));
        // Unlike the stores above, installed-games import here also needs a login, so only None
        // stays available while logged out.
        ea.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames, Strings.ValueInstalledGamesParensRequiresLogin, () => ea.IsLoggedIn));
        ea.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.AllGames, Strings.ValueAllGamesParensRequiresLogin, () => ea.IsLoggedIn));
        ea.SelectedOption = ea.Options.FirstOrDefault((StorefrontOption o) => o.SettingValue == Root.DataManager.Settings.EaAutoImport);
        Storefronts!.Add(ea);
        bool isInstalled3 = Epic.IsLoggedIn(out result);
        Storefront epic = new Storefront(isInstalled3, LogInEpic, LogOutEpic, delegate(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting)
        {
            Root.DataManager.Settings.EpicGamesAutoImport = setting;
        })
        {
            Name = Strings.ValueEpicGames,
            Path = Graphics.EpicGamesIcon,
            ButtonTooltip = Strings.TooltipEpicGamesAutoImportLogin
        };
        epic.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.None, Strings.ValueNone, isEnabled: true));
        epic.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames, Strings.ValueInstalledGames, isEnabled: true));
        epic.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.AllGames, Strings.ValueAllGamesParensRequiresLogin, () => epic.IsLoggedIn));
        epic.SelectedOption = epic.Options.FirstOrDefault((StorefrontOption o) => o.SettingValue == Root.DataManager.Settings.EpicGamesAutoImport);
        Storefronts!.Add(epic);
        // State comes from settings alone: any non-blank stored profile name counts as logged in.
        bool isInstalled4 = !string.IsNullOrWhiteSpace(Root.DataManager.Settings.GogProfileName);
        Storefront gog = new Storefront(isInstalled4, LogInGog, LogOutGog, delegate(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting)
        {
            Root.DataManager.Settings.GogAutoImport = setting;
        })
        {
            Name = Strings.ValueGog,
            Path = Graphics.GogIcon,
            ButtonTooltip = Strings.TooltipGogAutoImportLogin
        };
        gog.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.None, Strings.ValueNone, isEnabled: true));
        gog.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames, Strings.ValueInstalledGames, isEnabled: true));
        gog.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.AllGames, Strings.ValueAllGamesParensRequiresLogin, () => gog.IsLoggedIn));
        gog.SelectedOption = gog.Options.FirstOrDefault((StorefrontOption o) => o.SettingValue == Root.DataManager.Settings.GogAutoImport);
        Storefronts!.Add(gog);
        bool isInstalled5 = !string.IsNullOrWhiteSpace(Root.DataManager.Settings.SteamApiKey) && !string.IsNullOrWhiteSpace(Root.DataManager.Settings.SteamUserName);
        Storefront steam = new Storefront(isInstalled5, LogInSteam, LogOutSteam, delegate(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting)
        {
            Root.DataManager.Settings.SteamAutoImport = setting;
        })
        {
            Name = Strings.ValueSteam,
            Path = Graphics.SteamIcon,
            ButtonTooltip = Strings.TooltipSteamAutoImportLogin
        };
        steam.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.None, Strings.ValueNone, isEnabled: true));
        steam.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames, Strings.ValueInstalledGames, isEnabled: true));
        steam.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.AllGames, Strings.ValueAllGamesParensRequiresLogin, () => steam.IsLoggedIn));
        steam.SelectedOption = steam.Options.FirstOrDefault((StorefrontOption o) => o.SettingValue == Root.DataManager.Settings.SteamAutoImport);
        Storefronts!.Add(steam);
        // Uses the constructor without log-in or log-out delegates: IsLoggedIn here means "client
        // is installed", and the button shows the install status instead of acting.
        Storefront ubisoft = new Storefront(Unbroken.ValtaLor.Windows.Integrations.Uplay.Uplay.IsInstalled, delegate(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting)
        {
            Root.DataManager.Settings.UbisoftAutoImport = setting;
        })
        {
            Name = Strings.ValueUbisoftConnect,
            Path = Graphics.UbisoftIcon,
            ButtonTooltip = Strings.TooltipUbisoftAutoImportInstall
        };
        ubisoft.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.None, Strings.ValueNone, isEnabled: true));
        // Both import modes depend on the installed flag passed in above; with the client absent
        // only None can be chosen.
        ubisoft.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames, Strings.ValueInstalledGamesParensRequiresInstallation, () => ubisoft.IsLoggedIn));
        ubisoft.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.AllGames, Strings.ValueAllGamesParensRequiresInstallation, () => ubisoft.IsLoggedIn));
        ubisoft.SelectedOption = ubisoft.Options.FirstOrDefault((StorefrontOption o) => o.SettingValue == Root.DataManager.Settings.UbisoftAutoImport);
        Storefronts!.Add(ubisoft);
        // Blocks on the async login check while the constructor runs.
        bool isInstalled6 = global::Unbroken.ValtaLor.Windows.Integrations.Xbox.XboxAccountClient.GetIsUserLoggedIn().GetAwaiter().GetResult();
        Storefront xbox = new Storefront(isInstalled6, LogInXbox, LogOutXbox, delegate(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting)
        {
            Root.DataManager.Settings.XboxAutoImport = setting;
        })
        {
            Name = Strings.IndicatorXbox,
            Path = Graphics.XboxIcon,
            ButtonTooltip = Strings.TooltipXboxAutoImportLogin
        };
        xbox.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.None, Strings.ValueNone, isEnabled: true));
        // As with the other login-gated stores, only None is selectable until a session exists.
        xbox.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames, Strings.ValueInstalledGamesParensRequiresLogin, () => xbox.IsLoggedIn));
        xbox.Options.Add(new StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.AllGames, Strings.ValueAllGamesParensRequiresLogin, () => xbox.IsLoggedIn));
        xbox.SelectedOption = xbox.Options.FirstOrDefault((StorefrontOption o) => o.SettingValue == Root.DataManager.Settings.XboxAutoImport);
        Storefronts!.Add(xbox);
    }
    public string WindowTitle => Strings.LabelManageStorefronts;
    /// <summary>
    /// Hooks the window's Closed event so choices are saved when the dialog closes, and hides the
    /// min/max buttons on themed windows.
    /// </summary>
    public override void AttachView(object view, object context = null)
    {
        base.AttachView(view, context);
        // Clears any cursor override so the window does not keep a busy cursor set elsewhere.
        System.Windows.Input.Mouse.OverrideCursor = null;
        // Detaches from a previous window first; without this, re-attaching would leave two Closed
        // handlers and save twice.
        if (_window != null)
        {
            _window.Closed -= OnWindowClosed;
            _window = null;
        }
        // A view that is not a Window leaves _window null and returns early, so no close handler
        // exists and import choices are never written.
        _window = view as System.Windows.Window;
        if (_window == null)
        {
            return;
        }
        _window.Closed += OnWindowClosed;
        if (_window is Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.ThemedWindow themedWindow)
        {
            themedWindow.MinMaxVisibility = System.Windows.Visibility.Collapsed;
        }
    }
    private void OnWindowClosed(object sender, EventArgs e)
    {
        // Persists the checkbox and then each storefront's selected mode through its own setter
        // delegate.
        Root.DataManager.Settings.EnableAutomatedImports = EnableAutoImports;
        foreach (Storefront item in Storefronts)
        {
            item.ApplySetting();
        }
    }
    /// <summary>
    /// One row in the dialog. Either the log-in/log-out constructor is used, giving an active
    /// button, or the install-status constructor, which sets StatusOverride and disables the
    /// button.
    /// </summary>
    public class Storefront : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Writes this storefront's import mode to its own setting; supplied by the owner so the
        /// class needs no knowledge of which setting it is.
        /// </summary>
        private readonly Action<Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport> _setAction;
        private readonly Func<bool> _logIn;
        private readonly Func<bool> _logOut;
        private bool _isLoggedIn;
        private string _buttonTooltip;
        private string _name;
        private readonly System.Collections.Generic.List<StorefrontOption> _options;
        private string _path;
        private StorefrontOption _selectedOption;
        private readonly string _statusOverride;
        /// <summary>
        /// Each access builds a new brush from fixed RGB values; the Color properties below read
        /// the colour back from such a brush.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush LoggedInBrush => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(15, 152, 85));
        public static System.Windows.Media.SolidColorBrush LoggedOutBrush => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(212, 66, 53));
        public static System.Windows.Media.Color LoggedInColor => LoggedInBrush.Color;
        public static System.Windows.Media.Color LoggedOutColor => LoggedOutBrush.Color;
        /// <summary>
        /// Deliberately the opposite of the indicator: when logged in the button logs out, so it
        /// takes LoggedOutBrush, and vice versa.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ButtonBackgroundBrush
        {
            get
            {
                if (_isLoggedIn)
                {
                    return LoggedOutBrush;
                }
                return LoggedInBrush;
            }
        }
        /// <summary>
        /// This setter and those for Name, Path and SelectedOption raise no change notification;
        /// changes made after the view binds are not announced.
        /// </summary>
        public string ButtonTooltip
        {
            get
            {
                return _buttonTooltip;
            }
            set
            {
                _buttonTooltip = value;
            }
        }
        public string ImportLabel => Strings.LabelImportColon;
        public System.Windows.Media.SolidColorBrush IndicatorBrush
        {
            get
            {
                if (!_isLoggedIn)
                {
                    return LoggedOutBrush;
                }
                return LoggedInBrush;
            }
        }
        public System.Windows.Media.Color IndicatorColor
        {
            get
            {
                if (!_isLoggedIn)
                {
                    return LoggedOutColor;
                }
                return LoggedInColor;
            }
        }
        /// <summary>
        /// Single source of truth for every state-dependent property; all the brushes, labels and
        /// the command are computed from the backing field.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return _isLoggedIn;
            }
            set
            {
                // The equality check avoids notifying when the value did not change, for example a
                // failed login that returns the old state.
                if (_isLoggedIn != value)
                {
                    _isLoggedIn = value;
                    // Each dependent computed property is named explicitly because none of them
                    // has its own backing field to notify.
                    OnPropertyChanged("IsLoggedIn");
                    OnPropertyChanged("ButtonBackgroundBrush");
                    OnPropertyChanged("IndicatorBrush");
                    OnPropertyChanged("IndicatorColor");
                    OnPropertyChanged("LogActionCommand");
                    OnPropertyChanged("LogActionLabel");
                    // Options whose enable check reads IsLoggedIn must be told to re-query;
                    // options with a fixed flag simply report the same value again.
                    foreach (StorefrontOption option in Options)
                    {
                        option?.UpdateIsEnabled();
                    }
                }
            }
        }
        /// <summary>
        /// A new command is created on each read and points at LogIn or LogOut by current state;
        /// the IsLoggedIn setter announces this property so the binding fetches the right one.
        /// </summary>
        public System.Windows.Input.ICommand LogActionCommand
        {
            get
            {
                if (!_isLoggedIn)
                {
                    return new ActionCommand(LogIn);
                }
                return new ActionCommand(LogOut);
            }
        }
        /// <summary>
        /// Install-status rows always have a StatusOverride, so their button is disabled; login
        /// rows have none and stay enabled.
        /// </summary>
        public bool LogActionEnabled => string.IsNullOrWhiteSpace(StatusOverride);
        /// <summary>
        /// Priority order: status text first, then log in when logged out, else log out.
        /// </summary>
        public string LogActionLabel
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(StatusOverride))
                {
                    return StatusOverride;
                }
                if (!_isLoggedIn)
                {
                    return Strings.LabelLogIn;
                }
                return Strings.LabelLogOut;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public System.Collections.Generic.List<StorefrontOption> Options
        {
            get
            {
                return _options;
            }
        }
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }
        /// <summary>
        /// Null when no option matched the stored setting; ApplySetting handles that case.
        /// </summary>
        public StorefrontOption SelectedOption
        {
            get
            {
                return _selectedOption;
            }
            set
            {
                _selectedOption = value;
            }
        }
        public string StatusOverride
        {
            get
            {
                return _statusOverride;
            }
        }
        /// <summary>
        /// Install-status form: no log delegates, IsLoggedIn carries the installed flag and the
        /// override label shows the status.
        /// </summary>
        public Storefront(bool isInstalled, Action<Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport> setAction)
        {
            _options = new System.Collections.Generic.List<StorefrontOption>();
            _isLoggedIn = isInstalled;
            // A non-empty override is what disables the action button and replaces its label for
            // these rows.
            _statusOverride = (isInstalled ? Strings.IndicatorInstalled : Strings.IndicatorNotInstalled);
            _setAction = setAction;
        }
        /// <summary>
        /// Login form: StatusOverride stays null, so the button is active and toggles between LogIn
        /// and LogOut.
        /// </summary>
        public Storefront(bool isLoggedIn, Func<bool> logIn, Func<bool> logOut, Action<Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport> setAction)
        {
            _options = new System.Collections.Generic.List<StorefrontOption>();
            _logIn = logIn;
            _logOut = logOut;
            _isLoggedIn = isLoggedIn;
            _setAction = setAction;
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void ApplySetting()
        {
            // Falls back to InstalledGames when nothing is selected, for example when the stored
            // value matched no option; a row without a setter writes nothing.
            _setAction?.Invoke(SelectedOption?.SettingValue ?? Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport.InstalledGames);
        }
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns early for install-status rows; otherwise the delegate runs through
        /// Threading.PriorityQueue and its result becomes the new IsLoggedIn.
        /// </summary>
        private void LogIn()
        {
            if (_logIn == null)
            {
                return;
            }
            Threading.PriorityQueue(delegate
            {
                // Assigning through the property, not the field, is what fires the notifications
                // and refreshes the options.
                IsLoggedIn = _logIn?.Invoke() ?? _isLoggedIn;
            });
        }
        /// <summary>
        /// Mirrors LogIn; every log-out delegate in this class returns false, so the row ends up
        /// logged out.
        /// </summary>
        private void LogOut()
        {
            if (_logOut == null)
            {
                return;
            }
            Threading.PriorityQueue(delegate
            {
                Func<bool> func = _logOut;
                IsLoggedIn = func?.Invoke() ?? _isLoggedIn;
            });
        }
    }
    /// <summary>
    /// One selectable import mode. Availability is either fixed at construction or computed on
    /// demand from a supplied check.
    /// </summary>
    public class StorefrontOption : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly bool _isEnabled;
        private readonly Func<bool> _isEnabledFunc;
        private readonly string _label;
        private readonly Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport _settingValue;
        /// <summary>
        /// The check takes precedence when present; otherwise the fixed flag is used.
        /// </summary>
        public bool IsEnabled => _isEnabledFunc?.Invoke() ?? _isEnabled;
        public string Label => _label;
        public Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport SettingValue => _settingValue;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting, string label, bool isEnabled)
        {
            _settingValue = setting;
            _label = label;
            _isEnabled = isEnabled;
        }
        /// <summary>
        /// Dynamic form: the fixed flag is set to false but is never read while a check exists,
        /// since IsEnabled prefers the check.
        /// </summary>
        public StorefrontOption(Unbroken.ValtaLor.Windows.Data.Settings.AutomatedImport setting, string label, Func<bool> isEnabled)
        {
            _settingValue = setting;
            _label = label;
            _isEnabledFunc = isEnabled;
            _isEnabled = false;
        }
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns the label so controls that show the object through ToString display readable
        /// text.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
        /// <summary>
        /// Called by the owning storefront after its login state changes, so bindings re-read
        /// IsEnabled and the check runs again.
        /// </summary>
        public void UpdateIsEnabled()
        {
            OnPropertyChanged("IsEnabled");
        }
    }
}
