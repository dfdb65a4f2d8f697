/*
 * Confirmation step of the bulk-edit wizard. On activation it builds a summary from the
 * field-select page's choices and the number of games. On validation it hands the game list to
 * subscribers of OnItemsUpdated. Separate messages cover multi-value edits, a set value and no
 * value.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Unbroken.ValtaLor.Windows.Data;

    public class BulkEditConfirmPageViewModel : WizardPageViewModelBase
    {
        private readonly BulkEditFieldSelectPageViewModel m_FieldSelectPage;
        private readonly List<Game> m_Games;
        private string m_PageText;

        /// <summary>
        /// Raised from Validate with the games to change; exceptions from handlers are logged and
        /// swallowed.
        /// </summary>
        public event Action<List<Game>> OnItemsUpdated;

        /// <summary>
        /// The private setter raises no notification, so OnActivated notifies after setting the
        /// text.
        /// </summary>
        public string PageText
        {
            get => m_PageText;
            private set => m_PageText = value;
        }

        public BulkEditConfirmPageViewModel(List<Game> games, BulkEditFieldSelectPageViewModel fieldSelectPage)
        {
            m_FieldSelectPage = fieldSelectPage;
            // A null list becomes empty, so the counts read 0 instead of failing.
            m_Games = games ?? new List<Game>();
            this.Title = Strings.LabelConfirmYourChanges;
        }

        public override void OnActivated()
        {
            // The field-select page is read here without a null check, so it must be set; the
            // later ?. only guard its text boxes.
            if (m_FieldSelectPage.MultiStringVisibility == Visibility.Visible)
            {
                int remove = 0;
                if (!string.IsNullOrWhiteSpace(m_FieldSelectPage?.MultiStringRemoveBox?.Text))
                {
                    // Counts the entries split on ';', empty ones included: "a;b" gives 2 and
                    // "a;b;" gives 3. Blank or whitespace-only text counts as 0.
                    remove = m_FieldSelectPage.MultiStringRemoveBox.Text.Split(';').Length;
                }
                int add = 0;
                if (!string.IsNullOrWhiteSpace(m_FieldSelectPage?.MultiStringAddBox?.Text))
                {
                    add = m_FieldSelectPage.MultiStringAddBox.Text.Split(';').Length;
                }

                PageText = string.Format(Strings.MessageBulkEditReadyToSaveMultiString, m_FieldSelectPage?.SelectedFieldName ?? string.Empty, m_Games.Count, remove, add);
            }
            else
            {
                if (m_FieldSelectPage?.FieldValue != null)
                {
                    PageText = string.Format(Strings.MessageBulkEditReadyToSave, m_FieldSelectPage?.SelectedFieldName ?? string.Empty, m_Games.Count, m_FieldSelectPage?.FieldValue ?? string.Empty);
                }
                else
                {
                    PageText = string.Format(Strings.MessageBulkEditReadyToSaveNoValue, m_FieldSelectPage?.SelectedFieldName ?? string.Empty, m_Games.Count);
                }
            }
            this.NotifyOfPropertyChange(() => this.PageText);
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate()
        {
            try
            {
                OnItemsUpdated?.Invoke(m_Games);
            }
            catch (Exception exception)
            {
                // Validate still returns true, so the wizard moves on even when an update handler
                // throws.
                Root.Logging.PublishIgnoredException(exception);
            }
            return true;
        }
    }
}
