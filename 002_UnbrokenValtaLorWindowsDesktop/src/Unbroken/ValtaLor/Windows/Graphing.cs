/*
 * Reads an XML document and checks its signature against a fixed RSA public key. When the check
 * passes, it loads an id, a description, details and two dates, then compares a build date with
 * the loaded completion date to set status flags. The constructor does all of this work, and the
 * properties and accessor methods only return the stored fields. Instance creates one shared
 * object the first time it is read, built with a null description.
 */
using ValtaLor.Schemes;
using System;
using System.Xml;

namespace Unbroken.ValtaLor.Windows;

internal class Graphing
{
    /// <summary>
    /// The first read of Instance creates the object; every later read returns that same object.
    /// </summary>
    private static volatile Graphing s_Instance;

    /// <summary>
    /// Set only when the signature check fails; nothing is loaded in that case.
    /// </summary>
    private readonly bool m_InvalidSignature;
    /// <summary>
    /// m_CoversBuild and m_Completed are set only after a successful load, and never both;
    /// otherwise they stay false.
    /// </summary>
    private readonly bool m_CoversBuild;
    private readonly bool m_Completed;
    private Guid m_Id;
    private string m_Description;
    private string m_Details;
    private DateTime m_CompletedOn;
    private DateTime m_CreatedOn;

    internal static Graphing Instance
    {
        get => s_Instance ??= new Graphing();
    }

    internal Graphing(string description = null)
    {
        // A null result leaves every flag false and every loaded field at its default value.
        XmlDocument document = DatabaseFacadeSchema.CheckTransformerCandidate(description);
        if (document != null)
        {
            // The key is in the .NET XML RSAKeyValue form, holding only a modulus and an exponent.
            if (!DatabaseFacadeSchema.IsValid("<RSAKeyValue><Modulus>uJzUXyvAUFQ/zaZlLOZ9yzMHogfzQWefh0eE9aBRFe+jo8+gBwT8YAUsY/f54k1vD0fS9mNrxSVL+I15tkAEF+c3D9X0BEy8WQ+PoiKMaQ54oFHJrjvLPJ0P1h+HuF0nm20yz2U74UHn3XAKP6o1eZVwIked7OC2ocQimH3dTbf3x2oZkV8twRI/9Y/jnprIzsz3/qEw2UGIplD0UBUlvHVUPwqKGUM0kfiLQC+nGFiXVnIepzichfsAuPM1nKuVaAk+Xsg832E11zsBIqCh67DiIyQLOH1HBT5qBrSWTf+VFtufii36gcT7XoBsVaoG07X8SolzEvgotDiDn85TCWNhK25e1DbsQueMyUDDHqnM4Re52dY911qrESe/Hb5XVdTgzMsdOtj6opa4ux8e4eXPoDhRdGe+yEx6ue5NkaO8RDpj+3mPjtQdUvBwbKBzkmN+sorlD7Z8ycZDgtlxkwizp8vUeYNYAPsjk+SQMYW/OpqBL+Cgw0ldKC4Qomw+Cm8d01LS3U72JENp/F5aGd5KLVn8Q3ABaicZpHUQP4U8j+I4doD/bMrON5w9s0d8VI+JM95Ba0uHKH/b8Pn06YSsgEYTnwIGdduSbzoXo2GhEGN0s2OApCCpwOD1ehCExcv1l8qe/5ryKs9jnR5V4r3+NgUSN+Z4S2ifyDOQNfBEJfPbCUwZoSg23tUTiqOR19NgMucUM3+Pv5QRr8KuuzUghii5Snce9URSotrmUpEsLQt/ixkRH5CNbGZZylIrUiKcjwTOP1+5YGQgwBQJ1MCJ/wm/YP4STc4raDh5ItHEYSTJaJkehPoukanhRrR0tE3WVVBdEOGSuYtHzW5bZwj9ICcDvSTumujlsHhAApd/NtPMlYYDnigBJBCJxOzYX/xSyi+EWjeFUqib+/ZR9qWcsFy8Yc7CSiJL/DbJUrLPopqeJESu+ixbzzUHgqwu2DdO3IEAPPM4xye2puxu7EFsrrq+KUqYbofPjghkJvbcufyGhegwL3DDESw3BVMqIkpvGNHKbPsbtIrDhZFD/MdLCac6srZt1aC2tds7gQbFLg/RaZ+hyGnsdGWGuxdQL59LukvTQg2HMjZ8fALtFdb+hZgQeoTscEeX44gR58ArZ0HmYm0ObhIwmnCTm0puPB3PtjAyXk/BPlVX0Bb0MKcZHAFo9jBvwox3MXsU6HuC3WZLPPqu6q9UXvrIpBEDQR9IUY2knGJvpLspTS5AOEohIkdNS1kUb8T0sXkuERYAxlGB7KPZYjW34MczHj6HRO6yF9MpJsTmd3n4EDUOmJicPGu+aIgCpIO7G0HhJApi9qCHzK/8q1hoVREtJnX8EzH7RW82Wo03ddplF7pkPQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>", document))
            {
                m_InvalidSignature = true;
            }
            else if (document.FirstChild != null)
            {
                // Reached only for a verified document that has at least one child node. A failed
                // load still keeps whatever fields were assigned, but it sets no flag.
                if (LoadDocument(document))
                {
                    // Equal dates count as covered: a BuildDate equal to the loaded completion
                    // date sets m_CoversBuild, while a BuildDate one day later sets m_Completed
                    // instead.
                    if (Root.BuildDate <= InsertTransformerProxy())
                    {
                        m_CoversBuild = true;
                        m_Completed = false;
                    }
                    else
                    {
                        m_CoversBuild = false;
                        m_Completed = true;
                    }
                }
            }
        }
    }

    public bool SortTransformerProxy()
    {
        return m_InvalidSignature;
    }

    public bool DisableTransformerProxy()
    {
        return m_CoversBuild;
    }

    public bool Completed => m_Completed;

    /// <summary>
    /// Graphed, InvalidGraph, Definition and EDate forward to the accessor methods, so each pair of
    /// names reads the same field.
    /// </summary>
    public bool Graphed => DisableTransformerProxy();

    public bool InvalidGraph => SortTransformerProxy();

    public string Definition => SelectTransformerProxy();

    public DateTime EDate => InsertTransformerProxy();

    public Guid Id { get => m_Id; private set => m_Id = value; }

    public string Description { get => m_Description; private set => m_Description = value; }

    public string SelectTransformerProxy()
    {
        return m_Details;
    }

    private void SetDetails(string details)
    {
        m_Details = details;
    }

    public DateTime InsertTransformerProxy()
    {
        return m_CompletedOn;
    }

    private void SetCompletedOn(DateTime completedOn)
    {
        m_CompletedOn = completedOn;
    }

    public DateTime ListTransformerProxy()
    {
        return m_CreatedOn;
    }

    private void SetCreatedOn(DateTime createdOn)
    {
        m_CreatedOn = createdOn;
    }

    private bool LoadDocument(XmlDocument unverifiedDocument)
    {
        // Every out value is stored whether or not the call reports success, so the properties can
        // hold default values after a failed load.
        bool loaded = DatabaseFacadeSchema.AssetTransformerCandidate(unverifiedDocument, out Guid id, out string description, out string details, out DateTime createdOn, out DateTime completedOn);
        Id = id;
        Description = description;
        SetDetails(details);
        SetCreatedOn(createdOn);
        SetCompletedOn(completedOn);
        return loaded;
    }
}
