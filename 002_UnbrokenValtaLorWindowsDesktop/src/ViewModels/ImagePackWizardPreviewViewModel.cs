using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Unbroken.Records;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Import image pack wizard: the pack's images matched to games (by the parse page), each with a check box;
    /// the checked ones are applied.
    /// </summary>
    public class ImagePackWizardPreviewViewModel : WizardPageViewModelBase
    {
        public class Item : PropertyChangedBase
        {
            private bool m_IsSelected = true;

            public Item(GameBase game, string file, string previewPath)
            {
                Game = game;
                File = file;
                PreviewPath = previewPath;
            }

            public GameBase Game { get; }

            public string GameTitle => Game?.Title;

            /// <summary>The pack's image file for the game.</summary>
            public string File { get; }

            /// <summary>A small copy of the image to show (the file itself when none was made).</summary>
            public string PreviewPath { get; }

            public bool IsSelected
            {
                get => m_IsSelected;
                set { m_IsSelected = value; NotifyOfPropertyChange(() => IsSelected); }
            }
        }

        public ImagePackWizardPreviewViewModel()
        {
            Title = Strings.LabelPreview;
            Items = new BindableCollection<Item>();
            BackType = typeof(ImagePackWizardPlatformSelectViewModel);
        }

        public BindableCollection<Item> Items { get; }

        public string CheckAllLabel => Strings.LabelCheckAll;

        public string UncheckAllLabel => Strings.LabelUncheckAll;

        public void CheckAll()
        {
            foreach (var item in Items)
                item.IsSelected = true;
        }

        public void UncheckAll()
        {
            foreach (var item in Items)
                item.IsSelected = false;
        }

        /// <summary>The checked images with their games.</summary>
        public IEnumerable<Item> GetItemsForImport() => Items.Where(i => i.IsSelected && i.Game != null && !string.IsNullOrWhiteSpace(i.File));

        public override void OnActivated()
        {
            Items.Clear();
            var records = WizardViewModel?.GetPage<ImagePackWizardParsePathViewModel>()?.Images ?? new List<ImagePackRecord>();
            foreach (var record in records.Where(r => r.Game != null && !string.IsNullOrWhiteSpace(r.FilePath)).OrderBy(r => r.Game.Title))
            {
                var preview = record.GetTargetPath();
                Items.Add(new Item(record.Game, record.FilePath, !string.IsNullOrWhiteSpace(preview) && System.IO.File.Exists(preview) ? preview : record.FilePath));
            }

            NextButtonEnabled = Items.Count > 0;
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate() => GetItemsForImport().Any();
    }
}
