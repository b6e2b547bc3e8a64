/*
 * The entry point runs the main menu until the player picks Quitter.
 */
using SpaceInvaders;

namespace Spicy_Calnorix
{
    class Program
    {
        static void Main(string[] args)
        {
            SpaceInvaders.Menu menu = new SpaceInvaders.Menu();
            menu.StartMenu();
        }
    }
}
