/*
 * Backs the startup applications page. The page edits a list of programs to launch, each with a
 * command line, a multiple-instance flag and a choice of starting with ValtaLor, Big Box, both or
 * neither. The constructor builds StartupItem rows from Root.DataManager.StartupAppSettings. The
 * view adds rows through AddItemCommand and removes the selected row with RemoveItem, and Save
 * rebuilds the stored settings from the rows. StartOption is a fixed set of four shared instances,
 * each pairing a display string with two launch flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class OptionsStartupPageViewModel : OptionsPageViewModelBase
	{
		private StartupItem _SelectedItem;

		private readonly BindableCollection<StartupItem> m_StartupItems;


		public string AddAppLabel
		{
			get
			{
				return Strings.LabelAddApplication;
			}
		}


		/// <summary>
		/// A new BrowseFileCommand is built each time this is read, and the chosen path goes to
		/// AddApplication.
		/// </summary>
		public ICommand AddItemCommand
		{
			get
			{
				return new BrowseFileCommand(
					AddApplication,
					Strings.LabelApplicationBrowseFilter,
					null);
			}
		}
		

		public String AllowMultipleInstancesLabel
		{
			get
			{
				return Strings.LabelAllowMultipleInstancesQuestion;
			}
		}


		public String ApplicationPathLabel
		{
			get
			{
				return Strings.LabelApplicationPathNoColon;
			}
		}


		public String CommandLineLabel
		{
			get
			{
				return Strings.LabelCommandLineParameters;
			}
		}


		public String Message
		{
			get
			{
				return Strings.MessageStartupAppsDescription;
			}
		}


		public String RemoveAppLabel
		{
			get
			{
				return Strings.LabelRemoveApplication;
			}
		}


		public StartupItem SelectedItem
		{
			get
			{
				return _SelectedItem;
			}

			set
			{
				_SelectedItem = value;
				NotifyOfPropertyChange(() => SelectedItem);
			}
		}


		public BindableCollection<StartupItem> StartupItems
		{
			get
			{
				return m_StartupItems;
			}
		}
		

		/// <summary>
		/// Holds the four shared StartOption instances in display order; every item refers to one
		/// of these same objects.
		/// </summary>
		public StartOption[] StartOptions { get; }


		public String StartWithLabel
		{
			get
			{
				return Strings.LabelStartWithQuestion;
			}
		}


		public OptionsStartupPageViewModel() : base(Strings.LabelStartupApplications)
		{
			m_StartupItems = new BindableCollection<StartupItem>();
			StartOptions = new[] { StartOption.Both, StartOption.ValtaLor, 
				StartOption.BigBox, StartOption.Neither };
			
			// Entries with a null value or a blank path are skipped and never become rows.
			foreach (StartupAppSettings settings in Root.DataManager.StartupAppSettings.Values)
			{
				StartupAppSettings startupapp = settings;
				
				if (!String.IsNullOrWhiteSpace(startupapp?.ApplicationPath))
				{
					// The start option is found by matching both flags. The four options cover
					// every combination of two flags, so a match is always found.
					StartupItems.Add(new StartupItem(startupapp.ApplicationPath)
					{
						AllowMultipleInstances = startupapp.AllowMultipleInstances,
						CommandLine = startupapp.CommandLine,
						StartOption = StartOptions.FirstOrDefault(o =>
							o.StartWithBigBox == startupapp.StartWithBigBox && 
							o.StartWithValtaLor== startupapp.StartWithValtaLor)
					});
				}
			}
		}


		public void RemoveItem()
		{
			if (_SelectedItem != null)
			{
				StartupItems.Remove(_SelectedItem);
				_SelectedItem = null;
			}
		}


		public override void Save()
		{
			// The settings are cleared first, so rows removed on this page also disappear from the
			// stored settings.
			Root.DataManager.StartupAppSettings.Clear();
			
			foreach (StartupItem item in StartupItems)
			{
				if (!String.IsNullOrWhiteSpace(item.Path))
				{
					// Entries are keyed by path plus command line. TryAdd keeps the first of two
					// rows with the same pair and drops the other, while the same path with
					// different command lines is stored as separate entries.
					Root.DataManager.StartupAppSettings.TryAdd(
						new KeyValuePair<string, string>(
							item.Path, 
							item.CommandLine), 
						new StartupAppSettings
						{
							AllowMultipleInstances = item.AllowMultipleInstances,
							ApplicationPath = item.Path,
							CommandLine = item.CommandLine,
							StartWithBigBox = item.StartOption.StartWithBigBox,
							StartWithValtaLor = item.StartOption.StartWithValtaLor
						});
				}
			}
		}
		

		/// <summary>
		/// Blank paths are ignored. A new row starts with the option Both and becomes the selected
		/// item.
		/// </summary>
		private void AddApplication(string
		                                            path)
		{
			if (!String.IsNullOrWhiteSpace(path))
			{
				StartupItem item = new StartupItem(path);
				StartupItems.Add(item);
				SelectedItem = item;
			}
		}


		/// <summary>
		/// One editable row of the list. Path is fixed at construction, and the other fields change
		/// through binding.
		/// </summary>
		public class StartupItem
		{
			private readonly string _Path;

			private string _CommandLine;

			private StartOption _StartOption;

			private bool m_AllowMultipleInstances;


			public bool AllowMultipleInstances
			{
				get
				{
					return m_AllowMultipleInstances;
				}

				set
				{
					m_AllowMultipleInstances = value;
				}
			}

			public string CommandLine
			{
				get
				{
					return _CommandLine;
				}

				set
				{
					_CommandLine = value;
				}
			}

			public string Path
			{
				get
				{
					return _Path;
				}
			}

			public StartOption StartOption
			{
				get
				{
					return _StartOption;
				}

				set
				{
					_StartOption = value;
				}
			}


			public StartupItem(string path)
			{
				_Path = path;
				// New rows default to starting with both ValtaLor and Big Box.
				StartOption = StartOption.Both;
			}
		}


		/// <summary>
		/// A launch choice made of two flags and a display text. The constructor matches stored
		/// settings against the four static instances by their flags, and ToString returns the
		/// display text so a list shows it.
		/// </summary>
		public class StartOption
		{
			private static readonly StartOption m_Both;

			private static readonly StartOption m_ValtaLorOnly;

			private static readonly StartOption m_BigBoxOnly;

			private static readonly StartOption m_Neither;

			private readonly string m_DisplayString;

			private readonly bool m_StartWithBigBox;

			private readonly bool m_StartWithValtaLor;


			public static StartOption Both
			{
				get
				{
					return m_Both;
				}
			}

			public static StartOption ValtaLor
			{
				get
				{
					return m_ValtaLorOnly;
				}
			}

			public static StartOption BigBox
			{
				get
				{
					return m_BigBoxOnly;
				}
			}

			public static StartOption Neither
			{
				get
				{
					return m_Neither;
				}
			}

			/// <summary>
			/// Arguments are display text, then the Big Box flag, then the ValtaLor flag: ValtaLor
			/// Only is (false, true) and Big Box Only is (true, false).
			/// </summary>
			static StartOption()
			{
				m_Both = new StartOption(@"Both", true, true);
				m_ValtaLorOnly = new StartOption(@"ValtaLor Only", false, true);
				m_BigBoxOnly = new StartOption(@"Big Box Only", true, false);
				m_Neither = new StartOption(@"Neither", false, false);
			}


			public string DisplayString
			{
				get
				{
					return m_DisplayString;
				}
			}

			public bool StartWithBigBox
			{
				get
				{
					return m_StartWithBigBox;
				}
			}

			public bool StartWithValtaLor
			{
				get
				{
					return m_StartWithValtaLor;
				}
			}


			public StartOption(string display, bool startWithBigBox,
			                          bool
			                            startWithValtaLor)
			{
				m_DisplayString = display;
				m_StartWithBigBox = startWithBigBox;
				m_StartWithValtaLor = startWithValtaLor;
			}


			public override string ToString()
			{
				return DisplayString;
			}
		}
	}
}
