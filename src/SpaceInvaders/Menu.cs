/*
 * Runs the console main menu and the flow around one round of play. StartMenu repaints the option
 * list on every key press, moves the highlight with the arrow keys and passes the chosen index to
 * PerformAction. StartGame asks for a nickname, builds the ship and enemies, runs game.StartGame
 * until the round ends and then stores the score. DatabaseConnection opens a MySQL connection per
 * call to read the top five scores or insert one, and prints database errors instead of throwing
 * them.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Text;

namespace SpaceInvaders
{
    public class Menu
    {
        /// <summary>
        /// Labels are padded to equal width so the highlighted background forms an even bar; the
        /// last entry's index is the one StartMenu treats as quit.
        /// </summary>
        private string[] menuOptions = { "  1. Jouer        ", "  2. Options      ", "  3. Highscore    ", "  4. Résultats    ", "  5. Quitter      " };
        /// <summary>
        /// Kept across loop passes, so the highlight stays on the same option after an action
        /// returns.
        /// </summary>
        private int selectedOption = 0;


        public void StartMenu()
        {
            // Each pass clears and repaints the whole menu and then blocks for one key; the loop
            // ends only when Enter is pressed on the last option.
            while (true)
            {
                Console.BackgroundColor = ConsoleColor.DarkMagenta;
                Console.Clear();
                Console.BackgroundColor = ConsoleColor.White;
                Console.ForegroundColor = ConsoleColor.DarkMagenta;

                Console.SetCursorPosition(50, 4);
                Console.WriteLine("┌──────────────────┐");
                Console.SetCursorPosition(50, 5);
                Console.WriteLine("│ Spicy Invader II │");
                Console.SetCursorPosition(50, 6);
                Console.WriteLine("└──────────────────┘");

                for (int i = 0; i < menuOptions.Length; i++)
                {
                    Console.CursorVisible = false;
                    Console.SetCursorPosition(51, 7 + i);
                    if (i == selectedOption)
                    {
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.BackgroundColor = ConsoleColor.DarkMagenta;
                    }
                    else
                    {
                        Console.ForegroundColor = ConsoleColor.Gray;
                        Console.BackgroundColor = ConsoleColor.Black;
                    }

                    Console.WriteLine(menuOptions[i]);
                }

                Console.ResetColor();
                ConsoleKeyInfo keyInfo = Console.ReadKey();

                if (keyInfo.Key == ConsoleKey.UpArrow)
                {
                    // Adding the length before the modulo keeps the result non-negative: from 0,
                    // (0 - 1 + 5) % 5 = 4 wraps to the last option.
                    selectedOption = (selectedOption - 1 + menuOptions.Length) % menuOptions.Length;
                }
                else if (keyInfo.Key == ConsoleKey.DownArrow)
                {
                    selectedOption = (selectedOption + 1) % menuOptions.Length;
                }
                else if (keyInfo.Key == ConsoleKey.Enter)
                {
                    if (selectedOption == menuOptions.Length - 1)
                    {
                        break;
                    }
                    else
                    {
                        PerformAction(selectedOption);
                        // Keeps the action's output on screen until a key is pressed, because the
                        // next pass clears the console.
                        Console.ReadKey();
                    }
                }
            }
        }

        /// <summary>
        /// Maps a menu index to its action. Indices 1 and 3 only clear the screen and write an
        /// empty line.
        /// </summary>
        private static void PerformAction(int option)
        {
            DatabaseConnection databaseConnection = new DatabaseConnection();

            switch (option)
            {
                case 0:
                    StartGame();
                    break;

                case 1:
                    Console.Clear();
                    Console.WriteLine("");
                    break;

                case 2:
                    Console.Clear();
                    // The query already orders the rows highest first. If it fails, the list is
                    // empty or partial and the heading still prints.
                    var top5Entries = databaseConnection.GetTop5Highscores();

                    Console.WriteLine("------- Highscores -------");

                    foreach (var entry in top5Entries)
                    {
                        Console.WriteLine($"{entry.playerName}: {entry.score}");
                    }

                    Console.WriteLine("\nAppuyez sur une touche pour retourner au menu");
                    break;

                case 3:
                    Console.Clear();
                    Console.WriteLine("");
                    break;

                case 4:
                    Console.ReadKey();
                    break;
            }
        }
        /// <summary>
        /// Each method opens and disposes its own connection through using, so no connection is
        /// held between calls. MySqlException is caught and printed, and other exceptions
        /// propagate.
        /// </summary>
        public class DatabaseConnection
        {
            string connectionString = "Server=localhost;Port=6033;Database=db_space_invaders;User Id=root;Password=YOUR_PASSWORD;";

            public void TestConnection()
            {
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    try
                    {
                        conn.Open();
                        Console.WriteLine("Connexion OK");
                    }
                    catch (MySqlException e)
                    {
                        Console.WriteLine("Erreur " + e.Message);
                    }
                }
            }

            /// <summary>
            /// Returns at most five rows, highest jouNombrePoints first. Reader index 0 is the
            /// pseudo as a string and index 1 is the points as an int, following the SELECT order.
            /// Database errors leave a list rather than an exception.
            /// </summary>
            public List<(string playerName, int score)> GetTop5Highscores()
            {
                List<(string playerName, int score)> top5Entries = new List<(string playerName, int score)>();

                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    try
                    {
                        conn.Open();

                        string query = "SELECT jouPseudo, jouNombrePoints FROM t_joueur ORDER BY jouNombrePoints DESC LIMIT 5";

                        MySqlCommand cmd = new MySqlCommand(query, conn);

                        using (MySqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                top5Entries.Add((reader.GetString(0), reader.GetInt32(1)));
                            }
                        }
                    }
                    catch (MySqlException e)
                    {
                        Console.WriteLine("Erreur " + e.Message);
                    }
                }

                return top5Entries;
            }

            /// <summary>
            /// Inserts a new row on every call, so a nickname that plays twice appears as two
            /// entries. The values are bound as parameters, not placed in the SQL text.
            /// </summary>
            public void SaveScore(string playerName, int score)
            {
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    try
                    {
                        conn.Open();

                        string query = "INSERT INTO t_joueur (jouPseudo, jouNombrePoints) VALUES (@playerName, @score)";
                        MySqlCommand cmd = new MySqlCommand(query, conn);
                        cmd.Parameters.AddWithValue("@playerName", playerName);
                        cmd.Parameters.AddWithValue("@score", score);

                        cmd.ExecuteNonQuery();
                    }
                    catch (MySqlException e)
                    {
                        Console.WriteLine("Erreur " + e.Message);
                    }
                }
            }
        }
        public static void StartGame()
        {
            Console.BackgroundColor = ConsoleColor.DarkMagenta;
            Console.Write("\nEcrivez votre nickname: ");
            string playerName = Console.ReadLine();
            Console.Clear();
            Console.BackgroundColor = ConsoleColor.White;

            Ship vaisseau = new Ship(18, 10);
            List<Enemy> ennemis = new List<Enemy>();

            // Each loop places 11 enemies at the even columns 18 to 38 on one row. Rows 0, 1 and 2
            // give 33 enemies, so clearing them all scores 33000. The ship sits on row 10, and the
            // round ends when any enemy reaches that row.
            for (int i = 18; i <= 38; i += 2)
            {
                ennemis.Add(new Enemy(i, 0));
            }

            for (int i = 18; i <= 38; i += 2)
            {
                ennemis.Add(new Enemy(i, 1));
            }

            for (int i = 18; i <= 38; i += 2)
            {
                ennemis.Add(new Enemy(i, 2));
            }

            game game = new game(ennemis, vaisseau);
            game.StartGame();

            DatabaseConnection db = new DatabaseConnection();
            // Runs however the round ended, so a score of 0 is stored as well.
            db.SaveScore(playerName, game.score);

        }

    }
}
