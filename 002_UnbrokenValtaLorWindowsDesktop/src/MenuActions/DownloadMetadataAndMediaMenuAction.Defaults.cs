/*
 * Collects the ids of the selected games, wraps them in one DownloadMetadataTask with
 * DownloadMode.All and the default image types, and passes that task to DownloadInBackground.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.Forms;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Unbroken.ValtaLor.Windows.Integrations.EpicGames;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public partial class DownloadMetadataAndMediaMenuAction : WorkingMenuActionBase
    {
        /// <summary>
        /// Submits the selected games to be processed; the games database is searched when Options allow the metadata search.
        /// </summary>
        private void DownloadWithDefaults()
        {
            // The null-conditional operator short-circuits the whole chain, so when m_Games is
            // null, p is null rather than an empty list.
            var p = m_Games?.Select( g => g.Id ).ToList();

            // The local search flag is read from settings when this runs, so the task keeps that
            // value.
            var t = new DownloadMetadataTask( p, DownloadMode.All, Root.DataManager.Settings.EnableLocalDbSearch, new List<string>(), GetDefaultImageTypes(), false, false, false, false, false, false, false, 1, false, false, false );

            DownloadInBackground( t, true );
        }
    }
}
