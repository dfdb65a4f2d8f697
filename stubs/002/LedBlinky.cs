// Stand-in for LEDBlinky, the outside program that lights an arcade cabinet's buttons for the selected game or list.
// The program is not here: it takes the program's LEDBlinky settings and the list, and nothing is sent to it.
namespace Unbroken.ValtaLor.Windows
{
    public static partial class LedBlinky
    {
        /// <summary>Tells LEDBlinky (at the path, with its advanced logic or not) that the list shown changed.</summary>
        private static void SendListChange(string ledBlinkyPath, bool useAdvancedLogic, string listName)
        {
        }
    }
}
