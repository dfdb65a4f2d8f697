using System.Security;

namespace Unbroken.ValtaLor.Windows
{
    public static class StringExtensions
    {
        /// <summary>Escapes the XML special characters (&lt; &gt; &amp; &quot; &apos;) of the text.</summary>
        public static string XmlEncode(this string text)
        {
            return SecurityElement.Escape(text);
        }
    }
}
