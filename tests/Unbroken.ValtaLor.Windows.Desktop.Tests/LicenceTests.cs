using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Unbroken.Items;
using Unbroken.ValtaLor.Windows;
using ValtaLor.Identifiers;
using ValtaLor.Schemes;
using Xunit;

namespace Unbroken.ValtaLor.Windows.Desktop.Tests;

public class LicenceTests : IDisposable
{
    private readonly string m_Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Dispose()
    {
        Root.Graphing = null;
        Directory.Delete(m_Folder, true);
    }

    private static XmlDocument SignedLicence(RSA key)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        document.LoadXml("<License><Id>0f8fad5b-d9cb-469f-a165-70867728950e</Id><Name>Test User</Name><Email>test@mail.example</Email>"
            + "<Created>2020-01-01</Created><UpdatesUntil>2999-12-31</UpdatesUntil></License>");
        var signedXml = new SignedXml(document) { SigningKey = key };
        signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
        var reference = new Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
        reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
        signedXml.AddReference(reference);
        signedXml.ComputeSignature();
        document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
        return document;
    }

    [Fact]
    public void MissingMalformedAndForeignSignedLicencesAreRefusedAndPremiumStaysOff()
    {
        var malformed = Path.Combine(m_Folder, "Malformed.xml");
        File.WriteAllText(malformed, "<License><Id>0f8fad5b-d9cb-469f-a165-70867728950e</Id>");
        var foreign = Path.Combine(m_Folder, "Foreign.xml");
        using (var key = new RSACryptoServiceProvider(2048))
        {
            SignedLicence(key).Save(foreign);
        }

        var foreignLicence = new Graphing(foreign);
        Assert.False(foreignLicence.Graphed);
        Assert.True(foreignLicence.InvalidGraph);

        foreach (var path in new[] { Path.Combine(m_Folder, "License.xml"), malformed })
        {
            Root.Graphing = new Graphing(path);
            Assert.False(Root.Graphing.Graphed);
            Assert.False(Root.Graphing.InvalidGraph);
            Assert.False(IteratorInfo.CreateInvalidInfo());
            Assert.False(BroadcasterObserverID.AssetTransformerProxy());
            Assert.False(Root.IsValtaLorPremium);
            Assert.Throws<InvalidOperationException>(() => Root.StateManager.IsPremium = true);
            Assert.False(Root.StateManager.IsPremium);
            Assert.False(Unbroken.ValtaLor.Plugins.Data.PluginHelper.DataManager.IsRegistered);
        }
    }

    [Fact]
    public void TheCheckReadsTheLicenceWhereTheRegistrationFormWritesIt()
    {
        NamingHelper.RootFolder = m_Folder;
        // the file LicenseRegistrationForm copies the chosen licence to
        using (var key = new RSACryptoServiceProvider(2048))
        {
            SignedLicence(key).Save(Path.Combine(NamingHelper.RootFolder, "License.xml"));
        }

        // read (its signature is checked) and refused, as it is not signed by the maker
        var licence = new Graphing(null);
        Assert.True(licence.InvalidGraph);
        Assert.False(licence.Graphed);
    }

    [Fact]
    public void SignatureHoldsOnlyForTheSigningKeyAndUntouchedContent()
    {
        using var key = new RSACryptoServiceProvider(2048);
        using var otherKey = new RSACryptoServiceProvider(2048);
        var document = SignedLicence(key);

        Assert.True(DatabaseFacadeSchema.IsValid(key.ToXmlString(false), document));
        Assert.False(DatabaseFacadeSchema.IsValid(otherKey.ToXmlString(false), document));
        Assert.True(DatabaseFacadeSchema.AssetTransformerCandidate(document, out var id, out var name, out var email, out _, out var updatesUntil));
        Assert.Equal(("Test User", "test@mail.example", 2999), (name, email, updatesUntil.Year));
        Assert.Equal(Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e"), id);

        document.DocumentElement["Email"].InnerText = "someone.else@mail.example";
        Assert.False(DatabaseFacadeSchema.IsValid(key.ToXmlString(false), document));
    }
}
