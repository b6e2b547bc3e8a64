/*
 * Runs one round of play on a fixed-rate loop. Each frame reads keys to move the ship or fire,
 * advances every enemy and the single shot, redraws the field and sleeps 80 ms. A hit removes the
 * enemy and adds 1000 to score, which the caller reads after StartGame returns. The round ends
 * when an enemy shares the ship's row or when the list is empty.
 */
using System;
using System.Collections.Generic;

namespace SpaceInvaders
{
    public class game
    {
        /// <summary>
        /// This is the list built by Menu.StartGame, and UpdateShot removes hit enemies from it
        /// directly.
        /// </summary>
        private List<Enemy> enemies;
        private Ship ship;
        /// <summary>
        /// Stays null until the first Spacebar press. After that it is replaced only once the
        /// previous shot is inactive, so only one shot flies at a time.
        /// </summary>
        private Shot shot;
        public int score = 0;

        public game(List<Enemy> ennemis, Ship vaisseau)
        {
            enemies = ennemis;
            ship = vaisseau;
        }

        public void StartGame()
        {
            Console.CursorVisible = false;
            bool gameover = false;

            while (gameover == false && enemies.Count > 0)
            {
                UpdateGame();
                Draw();
                System.Threading.Thread.Sleep(80);
                // The game ends as soon as any enemy reaches the ship's row, or once no enemy is
                // left. This is checked after Draw, so that frame is still shown.
                foreach (var enemy in enemies)
                {
                    if (ship.Y == enemy.Y)
                    {
                        gameover = true;
                        break;
                    }
                }

            }
            Console.Clear();
            Console.SetCursorPosition(10, 0);
            Console.BackgroundColor = ConsoleColor.Black;
            Console.WriteLine("GAME OVER");
        }

        private void UpdateGame()
        {
            ManageInput();

            foreach (Enemy enemy in enemies)
            {
                // Called twice per frame, so each enemy moves two columns. A queued drop is
                // applied and cleared on the first call, so the enemy falls one row, not two.
                enemy.UpdatePosition();
                enemy.UpdatePosition();
            }

            UpdateShot();
        }

        private void ManageInput()
        {
            // Reads every buffered key so keys pressed during the sleep are not spread over later
            // frames. Escape opens a nested menu, and the game stays frozen until that menu's loop
            // returns.
            while (Console.KeyAvailable)
            {
                ConsoleKeyInfo key = Console.ReadKey(true);

                switch (key.Key)
                {
                    case ConsoleKey.Spacebar:
                        InitiateProjectile();
                        break;

                    case ConsoleKey.Escape:
                        Menu menu = new Menu();
                        menu.StartMenu();
                        break;

                    case ConsoleKey.A:
                        ship.MoveLeft();
                        break;

                    case ConsoleKey.D:
                        ship.MoveRight();
                        break;
                }
            }
        }

        private void InitiateProjectile()
        {
            if (shot == null || !shot.tirOn)
            {
                shot = new Shot(ship.X, ship.Y);
                shot.tirOn = true;
            }
        }

        private void UpdateShot()
        {
            if (shot != null && shot.tirOn)
            {
                // The shot rises one row per frame while enemies shift two columns, and a hit
                // needs exact cell equality after this move.
                shot.Y -= 1;

                if (shot.Y < 0)
                {
                    shot.tirOn = false;
                }

                foreach (Enemy enemy in enemies)
                {
                    if (shot.Y == enemy.Y && shot.X == enemy.X)
                    {
                        score += 1000;
                        shot.tirOn = false;
                        // The break right after Remove is required, because continuing the foreach
                        // over the changed list would throw.
                        enemies.Remove(enemy);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Redraws 16 rows. Each row is a full window width of characters, so the console wraps to
        /// the next row by itself. The ship is drawn over an enemy in the same cell, and the shot
        /// and score are written afterwards at fixed positions on top of the grid.
        /// </summary>
        private void Draw()
        {
            Console.Clear();
            Console.CursorVisible = false;

            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < Console.WindowWidth; j++)
                {
                    if (i == ship.Y && j == ship.X)
                    {
                        Console.ForegroundColor = ConsoleColor.DarkMagenta;
                        Console.Write("▲");
                    }
                    else
                    {
                        var isEnemy = false;

                        foreach (var enemy in enemies)
                        {
                            if (j == enemy.X && i == enemy.Y)
                            {
                                Console.ForegroundColor = ConsoleColor.DarkRed;
                                Console.Write("■");
                                isEnemy = true;
                                break;
                            }
                        }

                        if (!isEnemy)
                        {
                            Console.Write(" ");
                        }
                    }
                }
            }

            if (shot != null && shot.tirOn)
            {
                Console.SetCursorPosition(shot.X, shot.Y);
                Console.Write("|");
                System.Threading.Thread.Sleep(0);
            }

            // The score overlays row 0 from column 1, so it can hide enemies on that row.
            Console.SetCursorPosition(1, 0);
            Console.Write($"Score: {score}");
        }
    }

}
