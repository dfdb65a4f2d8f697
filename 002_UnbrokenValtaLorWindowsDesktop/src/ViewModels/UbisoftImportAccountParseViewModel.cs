using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Integrations.Uplay.Models;

#if Desktop
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class UbisoftImportAccountParseViewModel : WizardPageViewModelBase
    {
        private bool m_DidUserCancel;
        private bool m_IsFinding;
        private IReadOnlyList<UplayGame> m_Games;
        public IReadOnlyList<UplayGame> Games => m_Games;

        public string PageContent
        {
            get => Strings.MessageUplayUbisoftConnectImportWait;
        }

        public UbisoftImportAccountParseViewModel()
        {
            Title = Strings.HeaderUplayUbisoftConnectImportWait;
            ShowBackButton = false;
            ShowNextButton = false;
            m_IsFinding = false;
            m_DidUserCancel = false;
        }

        public override void OnActivated()
        {
            m_DidUserCancel = false;
            if (m_IsFinding)
            {
                return;
            }

            m_IsFinding = true;
            m_Games = null;
            Threading.PriorityQueue(() =>
            {
                var games = Integrations.Uplay.Uplay.GetLibraryGames();
                if (m_DidUserCancel)
                {
                    m_IsFinding = false;
                    return;
                }

                if (games == null)
                {
                    Threading.Invoke(() =>
                    {
                        WizardViewModel?.GoToPageType(typeof(UbisoftImportNoAccessViewModel));
                    }, System.Windows.Threading.DispatcherPriority.Input);
                    m_IsFinding = false;
                    return;
                }

                var importDuplicates = WizardViewModel?.GetPage<UbisoftImportCustomOptionsViewModel>()?.ImportDuplicates ?? false;
                m_Games = games.OrderBy(p => String.IsNullOrWhiteSpace(p.SortTitle) ? p.Name : p.SortTitle)
                               .Where(game => importDuplicates || !Root.DataManager.ContainsUplayGameId(game.UplayId))
                               .ToList();
                m_IsFinding = false;
                if (Games.Count != 0)
                {
                    Threading.Invoke(() =>
                    {
                        WizardViewModel?.NextPage();
                    }, System.Windows.Threading.DispatcherPriority.Input);
                    return;
                }
                Threading.Invoke(() =>
                {
                    WizardViewModel?.GoToPageType(typeof(UbisoftImportNoGamesFoundViewModel));
                }, System.Windows.Threading.DispatcherPriority.Input);
            });
        }

        public override void OnCancelled()
        {
            m_DidUserCancel = true;
        }

        public override void OnDeactivated()
        {
            
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
#endif
