// Stand-in for CefSharp.Wpf's ChromiumWebBrowser (CefSharp, the embedded Chromium browser, is served by no registry here and is not rebuilt).
// The desktop code only imports the CefSharp.Wpf namespace; this plain control shows that no embedded browser is available.
using System.Windows.Controls;

namespace CefSharp.Wpf;

/// <summary>The embedded browser control: here a plain control saying the browser is not available.</summary>
public class ChromiumWebBrowser : ContentControl
{
	public ChromiumWebBrowser()
	{
		Content = new TextBlock { Text = "The embedded browser is not available." };
	}
}
