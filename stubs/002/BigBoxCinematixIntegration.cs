// Stand-in for the Big Box Cinematix theme-video server's account check (the server tells whether the user's id
// must be sent with a video list request). With no account it asks for none.
namespace Unbroken.ValtaLor.Windows
{
    public static class BigBoxCinematixIntegration
    {
        /// <summary>Whether the server wants the library's id sent to verify access to the videos.</summary>
        public static bool ShouldVerify => false;
    }
}
