// Stand-in for the sign-in to an Epic Games Store account (the store's web login page and its token service).
// It answers as the store does for someone with no account signed in: the sign-in does not happen.
namespace Unbroken.ValtaLor.Windows.Integrations.EpicGames
{
    public class EpicAccount
    {
        /// <summary>Asks the store to sign in; false when no sign-in took place.</summary>
        public bool Login() => false;
    }
}
