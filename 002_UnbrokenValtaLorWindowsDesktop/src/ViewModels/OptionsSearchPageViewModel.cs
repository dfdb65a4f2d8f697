/*
 * Backs the search options page. The constructor copies five search settings into properties, and
 * Save writes them back without any validation. UseAdvancedSearch is the inverse of the stored
 * UseOldSearchSyntax flag and is inverted again on save. Only EnableCommunityStarRating and
 * MinimumStarRatings raise change notifications; the other setters just store the value.
 */
using System;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class OptionsSearchPageViewModel : OptionsPageViewModelBase
	{
		private Boolean m_enableCommunityStarRating;

		private int m_minimumStarRatings;

		private bool m_enableValtaLorSearch;

		private bool m_uploadStarRating;

		private bool m_useAdvancedSearch;


		public String AvailableTagsLabel
		{
			get
			{
				return Strings.LabelAdvancedSearchAvailableTags;
			}
		}


		public Boolean EnableCommunityStarRating
		{
			get
			{
				return m_enableCommunityStarRating;
			}

			set
			{
				m_enableCommunityStarRating = value;
				NotifyOfPropertyChange(() => EnableCommunityStarRating);
			}
		}
		

		public String EnableCommunityStarRatingLabel
		{
			get
			{
				return Strings.LabelUseCommunityStarRatings;
			}
		}


		public Boolean EnableValtaLorSearch
		{
			get
			{
				return m_enableValtaLorSearch;
			}

			set
			{
				m_enableValtaLorSearch = value;
			}
		}


		public String EnableValtaLorSearchLabel
		{
			get
			{
				return Strings.LabelEnableValtaLorMetadataSearch;
			}
		}


		/// <summary>
		/// There is no range check: whatever integer the view supplies, zero or negative included,
		/// is saved as it is.
		/// </summary>
		public int MinimumStarRatings
		{
			get
			{
				return m_minimumStarRatings;
			}

			set
			{
				m_minimumStarRatings = value;
				NotifyOfPropertyChange(() => MinimumStarRatings);
			}
		}


		public String MinimumStarRatingsLabel
		{
			get
			{
				return Strings.LabelMinimumCommunityStarRatings;
			}
		}


		public Boolean UploadStarRating
		{
			get
			{
				return m_uploadStarRating;
			}

			set
			{
				m_uploadStarRating = value;
			}
		}


		public String UploadStarRatingLabel
		{
			get
			{
				return Strings.LabelUploadStarRatings;
			}
		}


		public Boolean UseAdvancedSearch
		{
			get
			{
				return m_useAdvancedSearch;
			}

			set
			{
				m_useAdvancedSearch = value;
			}
		}
		

		public String UseAdvancedSearchLabel
		{
			get
			{
				return Strings.LabelUseAdvancedSearchSyntax;
			}
		}


		public String UseAdvancedSearchDescription
		{
			get
			{
				return Strings.LabelUseAdvancedSearchDescription;
			}
		}


		public OptionsSearchPageViewModel() : base(Strings.LabelSearch)
		{
			// These assignments go through the property setters, so the two notifying properties
			// raise change events during construction.
			EnableCommunityStarRating = Root.DataManager.Settings.ConsiderCommunityStarRatings;
			EnableValtaLorSearch = Root.DataManager.Settings.EnableLocalDbSearch;
			MinimumStarRatings = Root.DataManager.Settings.MinimumCommunityRatingCountBeforeConsidering;
			UploadStarRating = Root.DataManager.Settings.UploadStarRatings;
			// The flag is inverted here, so a stored UseOldSearchSyntax of true loads as advanced
			// search off.
			UseAdvancedSearch = !Root.DataManager.Settings.UseOldSearchSyntax;
		}


		public override void Save()
		{
			Root.DataManager.Settings.ConsiderCommunityStarRatings = EnableCommunityStarRating;
			Root.DataManager.Settings.EnableLocalDbSearch = EnableValtaLorSearch;
			Root.DataManager.Settings.MinimumCommunityRatingCountBeforeConsidering = MinimumStarRatings;
			Root.DataManager.Settings.UploadStarRatings = UploadStarRating;
			// The flag is inverted back, so turning advanced search on stores UseOldSearchSyntax
			// as false.
			Root.DataManager.Settings.UseOldSearchSyntax = !UseAdvancedSearch;
		}
	}
}
