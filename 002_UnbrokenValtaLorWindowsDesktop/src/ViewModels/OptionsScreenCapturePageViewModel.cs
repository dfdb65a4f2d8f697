/*
 * Backs the screen-capture options page, which keeps a single screenshot key as an int in
 * ScreenCaptureKey. AttachView finds a text box named RecordKeyBox in the view and makes it a key
 * recorder: each key press replaces the box's text and the stored key instead of being typed.
 * ClearKey resets the key to zero, and Save copies the value into
 * Root.DataManager.Settings.KeyboardScreenshot.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class OptionsScreenCapturePageViewModel : OptionsPageViewModelBase
	{
		private TextBox m_RecordTextBox;


		public string BrowseLabel
		{
			get { return Strings.LabelBrowse; }
		}


		public string ClearLabel
		{
			get { return Strings.LabelClearPlain; }
		}


		public int ScreenCaptureKey { get; set; }


		public string ScreenCaptureKeyLabel
		{
			get { return Strings.LabelScreenCaptureKeyColon; }
		}


		public string RetroArchScreenshotMessage
		{
			get { return Strings.MessageRetroArchScreenshots; }
		}


		public OptionsScreenCapturePageViewModel() : base(Strings.LabelScreenCapture)
		{
			ScreenCaptureKey = Root.DataManager.Settings.KeyboardScreenshot;
		}
		

		public override void AttachView(object
		                                                     view,
		                                                     object
		                                                     context = null)
		{
			base.AttachView(view, context);
			// If the view has no element by that name, or the element is not a TextBox, no
			// recorder is wired and m_RecordTextBox stays null.
			object element = ((FrameworkElement) View).FindName("RecordKeyBox");
			
			if (element is TextBox
				textBox)
			{
				m_RecordTextBox = textBox;
				m_RecordTextBox.Text = ((Key) ScreenCaptureKey).ToString();
				m_RecordTextBox.PreviewKeyDown += (sender, args) =>
				                                                    {
				                                                    	// WPF reports Alt combinations and F10 as
				                                                    	// Key.System, with the real key in SystemKey. So
				                                                    	// Alt+F12 records F12, not System.
				                                                    	var
				                                                    	key =
				                                                    		args.Key == Key.System
				                                                    		     ? args.SystemKey
				                                                    		     : args.Key;
				                                                    	
				                                                    	textBox.Text = key.ToString();
				                                                    	ScreenCaptureKey = (int) key;
				                                                    	// Marking the event handled keeps the key press from
				                                                    	// also being typed into the text box.
				                                                    	args.Handled = true;
				                                                    };
			}
		}


		public void ClearKey()
		{
			// Zero is Key.None, so the box then shows None.
			ScreenCaptureKey = 0;
			
			if (m_RecordTextBox != null)
			{
				m_RecordTextBox.Text = ((Key) 0).ToString();
			}
		}


		public override void Save()
		{
			Root.DataManager.Settings.KeyboardScreenshot = ScreenCaptureKey;
		}
	}
}
