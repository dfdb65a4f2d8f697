// Stand-in for LEDBlinky, the outside program that lights an arcade cabinet's buttons for the selected game or list.
// The program is not here: nothing is sent to it.
namespace Unbroken.ValtaLor.Windows
{
    public static class LedBlinky
    {
        /// <summary>Tells LEDBlinky that the list shown changed to the named platform, playlist or category (null: no list).</summary>
        public static void ListChange(string listName)
        {
        }
    }
}
