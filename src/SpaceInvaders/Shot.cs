/*
 * Holds a projectile's position and an active flag; runShot moves it up one row only while active.
 */
namespace SpaceInvaders
{
    public class Shot
    {
        public int X;
        public int Y;
        public bool tirOn = false;

        public Shot(int x, int y)
        {
            X = x;
            Y = y;
        }
        public void runShot()
        {
            if (tirOn) Y--;
        }
    }
}
