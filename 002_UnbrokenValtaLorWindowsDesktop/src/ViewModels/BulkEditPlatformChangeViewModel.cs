namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Properties;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// Bulk edit wizard: when the platform is changed, asks whether the games' images move to the new platform's
    /// folders; for any other field (or no actual change) the page is passed over.
    /// </summary>
    public class BulkEditPlatformChangeViewModel : WizardPageViewModelBase
    {
        private readonly BulkEditFieldSelectPageViewModel m_FieldSelectPage;
        private readonly List<Game> m_Games;
        private bool m_MoveImages = true;

        public BulkEditPlatformChangeViewModel(BulkEditFieldSelectPageViewModel fieldSelectPage, List<Game> games)
        {
            m_FieldSelectPage = fieldSelectPage;
            m_Games = games ?? new List<Game>();
            Title = Strings.LabelPlatformChange;
            BackType = typeof(BulkEditFieldSelectPageViewModel);
        }

        public string MoveImagesLabel => Strings.LabelMoveImagesToNewPlatform;

        public bool MoveImages
        {
            get => m_MoveImages;
            set { m_MoveImages = value; NotifyOfPropertyChange(() => MoveImages); }
        }

        public override void OnActivated()
        {
            var platform = m_FieldSelectPage?.SelectedFieldName == Strings.FieldPlatform ? m_FieldSelectPage.FieldValue as string : null;
            if (platform == null || m_Games.All(g => string.Equals(g?.Platform, platform, StringComparison.OrdinalIgnoreCase)))
            {
                if (m_FieldSelectPage != null)
                    m_FieldSelectPage.MoveImagesOnPlatformChange = false;
                WizardViewModel?.NextPage();
            }
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate()
        {
            if (m_FieldSelectPage != null)
                m_FieldSelectPage.MoveImagesOnPlatformChange = MoveImages;
            return true;
        }
    }
}
