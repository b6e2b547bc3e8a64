/*
 * Drives the running program through a terminal, sending key codes and waiting for text. It checks
 * the menu, a played game, the highscore list and the connection report. Query opens its own MySQL
 * connection, so the checks read t_joueur without going through the DatabaseConnection code under
 * test. The highscore test seeds rows with DatabaseConnection.SaveScore and removes them with
 * Query.
 */
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using Xunit;

namespace SpaceInvaders.Tests
{
    /// <summary>
    /// The program's jobs, run as Program starts them. They share the database of db/start, so they
    /// run one at a time.
    /// </summary>
    [Collection("Database")]
    public class ProgramTests
    {
        /// <summary>
        /// Keystrokes written to the program's input. The arrow keys are the ANSI escape sequences
        /// for up and down.
        /// </summary>
        private const string Up = "\u001b[A";
        private const string Down = "\u001b[B";
        private const string Enter = "\r";
        private const string Escape = "\u001b";
        /// <summary>
        /// Query connects with this string directly, so assertions read the table apart from the
        /// program's own connection code.
        /// </summary>
        private const string ConnectionString = "Server=localhost;Port=6033;Database=db_space_invaders;User Id=root;Password=YOUR_PASSWORD;";

        [Fact]
        public void MenuShowsItsEntriesAndUpFromTheFirstWrapsToQuitter()
        {
            using Terminal terminal = new Terminal();

            string menu = terminal.WaitFor("5. Quitter");
            Assert.Contains("Spicy Invader II", menu);
            foreach (string entry in new[] { "1. Jouer", "2. Options", "3. Highscore", "4. Résultats" })
            {
                Assert.Contains(entry, menu);
            }
            // From the first entry, Up must land on Quitter for the program to end with exit code
            // 0.
            terminal.Send(Up + Enter);

            Assert.Equal(0, terminal.WaitForExit());
        }

        [Fact]
        public void JouerPlaysToGameOverAndSavesTheScoreWhileEscapeOpensTheMenuInTheGame()
        {
            // Ticks make the nickname unique per run, so the final query finds only this game's
            // row.
            string nickname = "jeu" + DateTime.UtcNow.Ticks;
            using Terminal terminal = new Terminal();
            terminal.WaitFor("Quitter");
            // Enter on the first entry starts Jouer.
            terminal.Send(Enter);
            terminal.WaitFor("nickname");
            terminal.Send(nickname + Enter);
            terminal.WaitFor("Score:");

            // Escape in the middle of the game must bring the menu back. Up and Enter then choose
            // from it, and the game must still reach GAME OVER.
            terminal.Send(Escape);
            terminal.WaitFor("Quitter");
            terminal.Send(Up + Enter);
            string game = terminal.WaitFor("GAME OVER", 90, " ");
            // The score is redrawn during play, so the last match is the final score. For example,
            // frames showing Score: 0 and then Score: 2000 give 2000.
            int shownScore = int.Parse(Regex.Matches(game, @"Score: (\d+)").Last().Groups[1].Value);
            terminal.Send("x");
            terminal.WaitFor("Quitter");

            // Exactly one row must hold the shown score, so both a missing save and a second row
            // fail.
            Assert.Equal(new[] { shownScore }, Query("SELECT jouNombrePoints FROM t_joueur WHERE jouPseudo = @name", nickname));
        }

        [Fact]
        public void HighscoreListsTheFiveBestHighestFirst()
        {
            // Six rows, so the lowest one, best1, shows that the list stops at five.
            string[] names = { "best1", "best2", "best3", "best4", "best5", "best6" };
            Menu.DatabaseConnection db = new Menu.DatabaseConnection();
            try
            {
                for (int i = 0; i < names.Length; i++)
                {
                    db.SaveScore(names[i], Score(i));
                }
                using Terminal terminal = new Terminal();
                terminal.WaitFor("Quitter");
                // Two Downs from the first entry select Highscore.
                terminal.Send(Down + Down + Enter);
                terminal.WaitFor("Highscores");

                string listed = terminal.WaitFor("Appuyez");

                // The expected order runs from best6 at Score(5) down to best2 at Score(1).
                IEnumerable<string> bestFive = new[] { 5, 4, 3, 2, 1 }.Select(i => $"{names[i]}: {Score(i)}");
                Assert.Equal(bestFive, Regex.Matches(listed, @"\w+: \d+").Select(line => line.Value));
            }
            finally
            {
                // Runs even when an assertion fails, so the seeded rows near int.MaxValue don't
                // stay at the top of later highscore lists.
                foreach (string name in names)
                {
                    // A DELETE yields no rows, so Query returns an empty list that is ignored.
                    Query("DELETE FROM t_joueur WHERE jouPseudo = @name", name);
                }
            }
        }

        [Fact]
        public void TestConnectionReportsTheRunningServer()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // TestConnection's output is expected on Console.Out, so Console.Out is swapped for a
            // buffer. The finally block restores it for the other tests.
            Console.SetOut(output);
            try
            {
                new Menu.DatabaseConnection().TestConnection();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal("Connexion OK", output.ToString().Trim());
        }

        /// <summary>
        /// Above any game's score, so the six rows are the best in the table.
        /// </summary>
        private static int Score(int i) => int.MaxValue - 10 + i;

        private static List<int> Query(string sql, string name)
        {
            List<int> values = new List<int>();
            using MySqlConnection connection = new MySqlConnection(ConnectionString);
            connection.Open();
            MySqlCommand command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@name", name);
            using MySqlDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                values.Add(reader.GetInt32(0));
            }
            return values;
        }
    }
}
