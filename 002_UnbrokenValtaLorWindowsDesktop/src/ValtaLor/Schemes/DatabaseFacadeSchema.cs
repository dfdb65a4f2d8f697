using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ValtaLor.Schemes;

/// <summary>
/// Reads the licence file (License.xml in the ValtaLor root folder):
/// <code>
/// &lt;License&gt;&lt;Id/&gt;&lt;Name/&gt;&lt;Email/&gt;&lt;Created/&gt;&lt;UpdatesUntil/&gt;&lt;Signature xmlns="http://www.w3.org/2000/09/xmldsig#"/&gt;&lt;/License&gt;
/// </code>
/// The enveloped XML signature covers the whole document and must verify against the maker's public key.
/// </summary>
internal static class DatabaseFacadeSchema
{
    /// <summary>License.xml in the root folder, where the licence registration form writes it.</summary>
    internal static string LicencePath => Path.Combine(Unbroken.ValtaLor.NamingHelper.RootFolder, "License.xml");

    /// <summary>Loads the licence file; null when it is missing or is not well-formed XML.</summary>
    internal static XmlDocument CheckTransformerCandidate(string path)
    {
        path ??= LicencePath;
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            using var reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            document.Load(reader);
            return document;
        }
        catch (Exception e) when (e is XmlException || e is IOException || e is UnauthorizedAccessException)
        {
            return null;
        }
    }

    /// <summary>True when the document carries one enveloped signature over the whole document, made with the key whose public part is given.</summary>
    internal static bool IsValid(string publicKeyXml, XmlDocument document)
    {
        var root = document.DocumentElement;
        if (root == null)
        {
            return false;
        }

        var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
        if (signatures.Count != 1 || signatures[0].ParentNode != root)
        {
            return false;
        }

        try
        {
            var signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            if (signedXml.SignedInfo.References.Count != 1 || ((Reference)signedXml.SignedInfo.References[0]).Uri != "")
            {
                return false;
            }

            foreach (Transform transform in ((Reference)signedXml.SignedInfo.References[0]).TransformChain)
            {
                if (!(transform is XmlDsigEnvelopedSignatureTransform || transform is XmlDsigC14NTransform || transform is XmlDsigExcC14NTransform))
                {
                    return false;
                }
            }

            using var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKeyXml);
            return signedXml.CheckSignature(rsa);
        }
        catch (CryptographicException)
        {
            return false;
        }
    }

    /// <summary>Reads the licence fields; false when one is missing or cannot be read.</summary>
    internal static bool AssetTransformerCandidate(XmlDocument document, out Guid id, out string description, out string details, out DateTime createdOn, out DateTime completedOn)
    {
        var root = document.DocumentElement;
        description = root?["Name"]?.InnerText;
        details = root?["Email"]?.InnerText;
        createdOn = default;
        completedOn = default;
        id = default;
        return root?.Name == "License"
            && Guid.TryParse(root["Id"]?.InnerText, out id)
            && !string.IsNullOrWhiteSpace(description)
            && details != null
            && TryParseDate(root["Created"]?.InnerText, out createdOn)
            && TryParseDate(root["UpdatesUntil"]?.InnerText, out completedOn);
    }

    private static bool TryParseDate(string text, out DateTime date)
    {
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date);
    }
}
