using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
	/// <summary>
	/// The string helpers the import code of WorkingMenuActionBase calls in extension form: a title made a valid file
	/// name, the next free file name beside an existing file, a store description without its HTML.
	/// </summary>
	internal static class WorkingMenuActionStringExtensions
	{
		private static readonly Regex HtmlBreaks = new Regex(@"<\s*(br|/p|/div|/li)\s*/?\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		private static readonly Regex HtmlTags = new Regex(@"<[^>]*>", RegexOptions.Compiled);
		private static readonly Regex BlankLines = new Regex(@"(\r?\n\s*){3,}", RegexOptions.Compiled);

		public static string CoerceValidFileName(this string name) => NamingHelper.CoerceValidFileName(name);

		/// <summary>"folder/name (2).ext", "(3)"... : the first of these that does not exist.</summary>
		public static string GetIncrementedFileName(this string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return path;

			var folder = Path.GetDirectoryName(path) ?? string.Empty;
			var name = Path.GetFileNameWithoutExtension(path);
			var extension = Path.GetExtension(path);
			for (var i = 2; ; i++)
			{
				var candidate = Path.Combine(folder, name + " (" + i.ToString(CultureInfo.InvariantCulture) + ")" + extension);
				if (!File.Exists(candidate))
					return candidate;
			}
		}

		/// <summary>The text of an HTML fragment: line breaks for br/p/div/li ends, tags removed, entities decoded.</summary>
		public static string StripHTML(this string html)
		{
			if (string.IsNullOrEmpty(html))
				return html;

			var text = HtmlBreaks.Replace(html, "\n");
			text = HtmlTags.Replace(text, string.Empty);
			text = WebUtility.HtmlDecode(text);
			return BlankLines.Replace(text, "\n\n").Trim();
		}
	}
}
