/*
 * Wizard page that loads the user's owned Xbox games and then moves the wizard on. Activation
 * queues LoadGames, which can first delete Microsoft and Xbox login cookies, then fetches the
 * games and sorts them by title. Unless duplicates are allowed, it drops games already stored in
 * the data manager. It then opens the next page, the no-access page or the no-games page.
 * m_IsWorking and m_IsCancelled are shared between the activation and cancel calls and the queued
 * load.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Integrations.Xbox;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class XboxImportParseViewModel : WizardPageViewModelBase
{
    private bool m_IsCancelled;
    private bool m_IsWorking;

    public IReadOnlyList<XboxGame> Games { get; private set; }

    public string PageContent => Strings.MessageXboxImportWait;

    public XboxImportParseViewModel()
    {
        Title = Strings.HeaderXboxImportWait;
        ShowBackButton = false;
        ShowNextButton = false;

        Games = null;
        m_IsWorking = false;
        m_IsCancelled = false;
    }

    public override void OnActivated()
    {
        // Re-activating the page while a load is pending doesn't queue a second load.
        if (m_IsWorking)
            return;

        m_IsCancelled = false;
        m_IsWorking = true;
        Games = null;

        // LoadGames runs later through Threading.PriorityQueue, and its navigation goes back
        // through Threading.Invoke at Input priority.
        Threading.PriorityQueue(LoadGames);
    }

    public override void OnCancelled()
    {
        // Only sets a flag, so a running load still finishes, but its result is dropped after
        // GetOwnedGames returns.
        m_IsCancelled = true;
    }

    public override void OnDeactivated()
    { }

    private void LoadGames()
    {

        // If the wizard or the options page is missing, the option counts as false.
        var forceNewLogin = WizardViewModel?.GetPage<XboxImportCustomOptionsViewModel>()?.ForceNewLogin ?? false;
        if (forceNewLogin)
        {
            using var cookieManager = CefSharp.Cef.GetGlobalCookieManager();
            CookieDestroyer.DeleteDomainCookies(cookieManager, ".live.com");
            CookieDestroyer.DeleteDomainCookies(cookieManager, ".xboxlive.com");
            CookieDestroyer.DeleteDomainCookies(cookieManager, ".xbox.com");
            CookieDestroyer.DeleteDomainCookies(cookieManager, ".microsoft.com");
            CookieDestroyer.DeleteDomainCookies(cookieManager, ".login.live.com");
            CookieDestroyer.DeleteDomainCookies(cookieManager, "login.live.com");
        }

        var games = Xbox.GetOwnedGames();

        // Cleared before the cancel check, so a later activation can start a fresh load even after
        // a cancelled one.
        m_IsWorking = false;
        if (m_IsCancelled)
            return;
        // A null result means no access, while an empty list falls through to the no-games page
        // below.
        if (null == games)
        {
            Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(XboxImportNoAccessViewModel)), DispatcherPriority.Input);
            return;
        }

        bool importDuplicates = WizardViewModel?.GetPage<XboxImportCustomOptionsViewModel>()?.ImportDuplicates ?? false;

        // For example, with three owned games and one already stored, two remain unless
        // ImportDuplicates is true.
        Games = games
            .Where(g => importDuplicates || !Root.DataManager.ContainsXboxGameId(g.GameId))
            .OrderBy(g => g.Title)
            .ToList();

        if (Games.Count > 0)
            Threading.Invoke(() => WizardViewModel?.NextPage(), DispatcherPriority.Input);
        else
            Threading.Invoke(() => WizardViewModel?.GoToPageType(typeof(XboxImportNoGamesFoundViewModel)), DispatcherPriority.Input);
    }

    public override bool Validate()
    {
        return true;
    }
}
