/*
 * Holds the player's cell. Each move steps one column within 0 to Console.WindowWidth - 1, and a
 * move at an edge does nothing.
 */
using System;

namespace SpaceInvaders
{
    public class Ship
    {
        public int X;
        public int Y;

        public Ship(int x, int y)
        {
            X = x;
            Y = y;
        }
        public void MoveLeft()
        {
            if (X > 0)
            {
                X--;
            }
        }
        public void MoveRight()
        {
            if (X < Console.WindowWidth - 1)
            {
                X++;
            }
        }
    }
}
