/*
 * Moves an invader one column per call, turning at the left and right window edges and dropping
 * one row each time it turns; game calls UpdatePosition twice per frame.
 */
using System;

namespace SpaceInvaders
{
    public class Enemy
    {
        public int X;
        public int Y;
        public bool MoveRight;
        public bool MoveDown;

        public Enemy(int x, int y)
        {
            X = x;
            Y = y;
            MoveRight = true;
            MoveDown = true;
        }
        public void UpdatePosition()
        {
            
            // At either edge the direction flips and a one-row drop is queued. A new enemy also
            // starts with a drop queued, so its first update moves it down.
            if (X == Console.WindowWidth - 1)
            {
                MoveRight = false;
                MoveDown = true;
            }
            else if (X == 0)
            {
                MoveRight = true;
                MoveDown = true;
            }
            

            if (MoveRight == true)
            {
                X++;
            }
            else
            {
                X--;
            }


            if (MoveDown == true)
            {
                Y++;
                MoveDown = false;
            }

        }


    }

}
