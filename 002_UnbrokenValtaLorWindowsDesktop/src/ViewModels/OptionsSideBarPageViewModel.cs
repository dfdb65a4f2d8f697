/*
 * Backs the filters side bar options page. It covers three toggles for the All, Exists and None
 * entries, the text shown for each entry, and whether counts are shown and right-aligned. The
 * stored settings are phrased as Hide flags, so both the constructor and Save negate them. Text
 * values are trimmed on load and again on save. Save writes both count settings as false unless
 * BroadcasterObserverID.AssetTransformerProxy() returns true, whatever the user chose.
 */
using System;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using ValtaLor.Identifiers;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class OptionsSideBarPageViewModel : OptionsPageViewModelBase
	{
		private bool _AlignCounts;

		private bool _ShowAllItem;

		private bool _ShowCounts;

		private bool _ShowExistsItem;

		private bool _ShowNoneItem;

		/// <summary>
		/// Holds the custom text for the All entry; the constructor never leaves it null.
		/// </summary>
		private string _ShowAllItemString;

		private string _ShowExistsItemString;

		private string _ShowNoneItemString;


		public bool AlignCounts
		{
			get
			{
				return _AlignCounts;
			}

			set
			{
				_AlignCounts = value;
				NotifyOfPropertyChange(() => AlignCounts);
			}
		}


		public String AlignCountsLabel
		{
			get
			{
				return Strings.LabelAlignCounts;
			}
		}


		public bool ShowAllItem
		{
			get
			{
				return _ShowAllItem;
			}

			set
			{
				_ShowAllItem = value;
				NotifyOfPropertyChange(() => ShowAllItem);
			}
		}
		

		public String ShowAllItemLabel
		{
			get
			{
				return Strings.LabelShowAllItem;
			}
		}


		public String ShowAllItemString
		{
			get
			{
				return _ShowAllItemString;
			}
			set
			{
				_ShowAllItemString = value;
				NotifyOfPropertyChange(() => ShowAllItemString);
			}
		}


		public bool ShowCounts
		{
			get
			{
				return _ShowCounts;
			}

			set
			{
				_ShowCounts = value;
				NotifyOfPropertyChange(() => ShowCounts);
			}
		}
		

		public String ShowCountsLabel
		{
			get
			{
				return Strings.LabelShowCounts;
			}
		}


		public bool ShowExistsItem
		{
			get
			{
				return _ShowExistsItem;
			}

			set
			{
				_ShowExistsItem = value;
				NotifyOfPropertyChange(() => ShowExistsItem);
			}
		}


		public String ShowExistsItemLabel
		{
			get
			{
				return Strings.LabelShowExistsItem;
			}
		}


		public String ShowExistsItemString
		{
			get
			{
				return _ShowExistsItemString;
			}
			set
			{
				_ShowExistsItemString = value;
				NotifyOfPropertyChange(() => ShowExistsItemString);
			}
		}


		public bool ShowNoneItem
		{
			get
			{
				return _ShowNoneItem;
			}

			set
			{
				_ShowNoneItem = value;
				NotifyOfPropertyChange(() => ShowNoneItem);
			}
		}
		

		public String ShowNoneItemLabel
		{
			get
			{
				return Strings.LabelShowNoneItem;
			}
		}


		public string ShowNoneItemString
		{
			get
			{
				return _ShowNoneItemString;
			}
			set
			{
				_ShowNoneItemString = value;
				NotifyOfPropertyChange(() => ShowNoneItemString);
			}
		}


		public String TextLabel
		{
			get
			{
				return Strings.LabelTextColon;
			}
		}


		public OptionsSideBarPageViewModel() : base(Strings.LabelFiltersSideBar)
		{
			// Each toggle is shown as Show but stored as Hide: HideSidebarAll true loads as
			// ShowAllItem false.
			ShowAllItem = !Root.DataManager.Settings.HideSidebarAll;
			ShowExistsItem = !Root.DataManager.Settings.HideSidebarExists;
			ShowNoneItem = !Root.DataManager.Settings.HideSidebarNone;
			// Null stored text becomes empty, which also gives the Trim calls in Save a string to
			// work on.
			ShowAllItemString = (Root.DataManager.Settings.SidebarAllText ?? String.Empty).Trim();
			ShowExistsItemString = (Root.DataManager.Settings.SidebarExistsText ?? String.Empty).Trim();
			ShowNoneItemString = (Root.DataManager.Settings.SidebarNoneText ?? String.Empty).Trim();
			ShowCounts = Root.DataManager.Settings.ShowSidebarCounts;
			AlignCounts = Root.DataManager.Settings.AlignSidebarCountsRight;
		}
		

		public override void Save()
		{
			// The negation is reversed on save, so an unchecked ShowAllItem stores HideSidebarAll
			// as true.
			Root.DataManager.Settings.HideSidebarAll = !ShowAllItem;
			Root.DataManager.Settings.HideSidebarExists = !ShowExistsItem;
			Root.DataManager.Settings.HideSidebarNone = !ShowNoneItem;
			Root.DataManager.Settings.SidebarAllText = ShowAllItemString.Trim();
			Root.DataManager.Settings.SidebarExistsText = ShowExistsItemString.Trim();
			Root.DataManager.Settings.SidebarNoneText = ShowNoneItemString.Trim();
			// Both count settings depend on BroadcasterObserverID.AssetTransformerProxy(). When it
			// returns false, ShowCounts true and AlignCounts true are still saved as false and
			// false.
			Root.DataManager.Settings.ShowSidebarCounts = BroadcasterObserverID.AssetTransformerProxy()
			                                         ? ShowCounts
			                                         : false;
			// This follows the same rule as the line above, written with && instead of a
			// conditional.
			Root.DataManager.Settings.AlignSidebarCountsRight = 
				BroadcasterObserverID.AssetTransformerProxy() && AlignCounts;
		}
	}
}
