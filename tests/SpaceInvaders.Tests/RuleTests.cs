/*
 * Checks the movement rules of Enemy and Ship against the console width, and the shot rules of
 * game. The shot rules are reached through game's private InitiateProjectile and UpdateShot,
 * called by reflection. The shot test hands its enemy list to the game, so the assertions see the
 * removals the game makes.
 */
using System.Reflection;
using Xunit;

namespace SpaceInvaders.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EnemyMovesOneColumnACallAndDropsOneRowFirstAndAtEachEdge()
        {
            int lastColumn = Console.WindowWidth - 1;
            Enemy enemy = new Enemy(lastColumn - 2, 0);

            // Starting at (lastColumn - 2, 0), the first call goes to (lastColumn - 1, 1): one
            // column right and one row down.
            enemy.UpdatePosition();
            Assert.Equal((lastColumn - 1, 1), (enemy.X, enemy.Y));
            enemy.UpdatePosition();
            Assert.Equal((lastColumn, 1), (enemy.X, enemy.Y));
            // At the right edge the enemy drops to row 2 and turns back left.
            enemy.UpdatePosition();
            Assert.Equal((lastColumn - 1, 2), (enemy.X, enemy.Y));

            enemy.X = 1;
            enemy.UpdatePosition();
            Assert.Equal((0, 2), (enemy.X, enemy.Y));
            // At column 0 it turns right again and drops to row 3.
            enemy.UpdatePosition();
            Assert.Equal((1, 3), (enemy.X, enemy.Y));
        }

        [Fact]
        public void ShipMovesOneColumnAndStopsAtBothBorders()
        {
            int lastColumn = Console.WindowWidth - 1;
            Ship ship = new Ship(1, 10);

            ship.MoveLeft();
            Assert.Equal(0, ship.X);
            ship.MoveLeft();
            Assert.Equal(0, ship.X);
            ship.MoveRight();
            Assert.Equal(1, ship.X);

            ship.X = lastColumn;
            // Moving right at the last column keeps X there.
            ship.MoveRight();
            Assert.Equal(lastColumn, ship.X);
        }

        [Fact]
        public void ShotRemovesTheEnemyInTheShipsColumnAndTheLastHitEndsTheGame()
        {
            Enemy above = new Enemy(18, 5);
            List<Enemy> enemies = new List<Enemy> { new Enemy(14, 5), above };
            Ship ship = new Ship(18, 10);
            game game = new game(enemies, ship);

            // The shot starts at row 9 and stops at row 5, where it hits the enemy at column 18
            // for 1000 points.
            FireUpTo(game, 5);
            Assert.Equal(1000, game.score);
            Assert.DoesNotContain(above, enemies);

            ship.X = 14;
            FireUpTo(game, 5);
            Assert.Empty(enemies);
            // Once the list is empty, StartGame must return within 5 seconds. Otherwise Wait
            // returns false and the assertion fails.
            Assert.True(Task.Run(game.StartGame).Wait(5000), "the game goes on with no enemy left");
        }

        private static void FireUpTo(game game, int row)
        {
            Call(game, "InitiateProjectile");
            // One UpdateShot per row from 9 down to row, e.g. five calls for row 5.
            for (int shotRow = 9; shotRow >= row; shotRow--)
            {
                Call(game, "UpdateShot");
            }
        }

        private static void Call(game game, string method)
        {
            // If the private method is renamed, GetMethod returns null and the call throws a
            // NullReferenceException.
            typeof(game).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, null);
        }
    }
}
