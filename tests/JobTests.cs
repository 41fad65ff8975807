/*
 * Drives the one shared Game1 through whole jobs, with every test body run on the game's thread by
 * Run. Some tests go through Game1's own frames (Frame, Click, StartLevel) and read the static
 * Game1.state and Game1.ending. Others build a standalone Level with NewLevel and advance it with
 * Step. Keys and mouse are set before the frame that reads them. Tests share one game, so each
 * sets the state it starts from rather than relying on the previous test. Exited ticks the game
 * and cancels the exit, so Escape and Enter can be checked without ending the run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LudumDareGame21.Tests
{
    /// <summary>
    /// One test for each job of the game, through Game1 and Level as the program joins them.
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        /// <summary>
        /// The fixture of the "Game" collection; xunit hands the same instance to every test class
        /// in it.
        /// </summary>
        readonly GameFixture game;

        public JobTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void MenuAndHelp()
        {
            game.Run(() =>
            {
                Game1.state = GameState.Menu;
                // One frame with no keys down, so that the F1 of the next frame follows a frame
                // without it.
                game.Keys();
                game.Frame();

                game.Keys(Keys.F1);
                game.Frame();
                Assert.Equal(GameState.Help, Game1.state);

                game.Keys();
                // A click on the help screen, with no keys held, goes back to the menu.
                game.Click();
                Assert.Equal(GameState.Menu, Game1.state);

                game.Keys(Keys.Escape);
                game.Frame();
                // Escape on the menu makes Game1 call Exit, seen here as the Exiting event on the
                // next Tick.
                Assert.True(game.Exited());

                game.Keys();
                game.Frame();
                game.Keys(Keys.F1);
                game.Frame();
                // With F1 held over from the frame that opened help, the state stays Help while
                // Escape still leads to Exit.
                game.Keys(Keys.F1, Keys.Escape);
                game.Frame();
                Assert.Equal(GameState.Help, Game1.state);
                Assert.True(game.Exited());
            });
        }

        [Fact]
        public void ClickStartsAFreshLevel()
        {
            game.Run(() =>
            {
                Level level = game.StartLevel();

                Assert.Equal(GameState.Playing, Game1.state);
                // Ceiling allows for the frame that may already have run down the timer: 119.98
                // seconds still reads 120.
                Assert.Equal(120, (int)Math.Ceiling(level.LevelTimer.TotalSeconds));
                Assert.Equal(100000, level.Player.Loot);
                Assert.Equal(485, level.Player.CollisionBox.Bottom);
                Assert.Equal(400, level.Player.CollisionBox.Center.X);
            });
        }

        [Fact]
        public void MoveAndJump()
        {
            game.Run(() =>
            {
                using (Level level = game.NewLevel())
                {
                    Player player = level.Player;
                    // A first step with no keys, so the start x and the floor y are read after the
                    // player has settled.
                    game.Step(level);
                    float x = player.Position.X, floor = player.Position.Y;

                    game.Keys(Keys.A);
                    game.Step(level);
                    // One step of A leaves the player 2 left of the start; one step of D then ends
                    // 1 right of it, a move of 3 from x - 2.
                    Assert.Equal(x - 2, player.Position.X);
                    game.Keys(Keys.D);
                    game.Step(level);
                    Assert.Equal(x + 1, player.Position.X);

                    // From x = 1, a step left is held at the left edge of the play bounds, not
                    // past it.
                    player.Position.X = 1;
                    game.Keys(Keys.A);
                    game.Step(level);
                    Assert.Equal(level.PlayBounds.Left, player.Position.X);
                    // One pixel short of the right edge, a step right ends with the collision box
                    // flush on PlayBounds.Right.
                    player.Position.X = level.PlayBounds.Right - player.CollisionBox.Width - 1;
                    game.Keys(Keys.D);
                    game.Step(level);
                    Assert.Equal(level.PlayBounds.Right, player.CollisionBox.Right);

                    game.Keys(Keys.W);
                    game.Step(level);
                    // Up is smaller y, so a jump shows as y below the floor value.
                    Assert.True(player.Position.Y < floor);

                    // Falling by now: W again must not jump in the air.
                    game.Keys();
                    game.Step(level, 45);
                    float y = player.Position.Y;
                    game.Keys(Keys.W);
                    game.Step(level);
                    Assert.True(player.Position.Y > y);

                    game.Keys();
                    // Sixty more steps bring the player back to exactly the floor y read at the
                    // start.
                    game.Step(level, 60);
                    Assert.Equal(floor, player.Position.Y);
                }
            });
        }

        [Fact]
        public void SwordFliesBackKnocksBatsAndBreaksFireballs()
        {
            game.Run(() =>
            {
                using (Level level = game.NewLevel())
                {
                    Player player = level.Player;
                    game.Step(level);
                    // The throw aims at the cursor, which is checked against the sword's stopping
                    // point further down.
                    level.Cursor.Position = new Vector2(600, 200);

                    // Bats either side of where the blade is a frame after the throw.
                    Enemy left = new Enemy(level, 360, 440), right = new Enemy(level, 440, 440);
                    // Set to true first, so that false after the hit shows the flag was set by the
                    // hit and not left at a default.
                    right.DeathSpinLeft = true;
                    level.EnemyList.Add(left);
                    level.EnemyList.Add(right);

                    // Mouse down for a single step throws; it is released before the next step so
                    // the press is not read again.
                    game.Mouse(true);
                    game.Step(level);
                    game.Mouse(false);
                    Sword sword = player.Sword;
                    Assert.NotNull(sword);
                    // The step after the throw is the one where the blade reaches both bats.
                    game.Step(level);
                    Assert.False(left.IsAlive);
                    Assert.True(left.DeathSpinLeft);
                    Assert.False(right.IsAlive);
                    Assert.False(right.DeathSpinLeft);

                    game.Mouse(true);
                    game.Step(level);
                    game.Mouse(false);
                    // A second click while the sword is out leaves the same sword object in
                    // flight.
                    Assert.Same(sword, player.Sword);

                    // frames is shared with the return loop below, so the outbound wait stops at
                    // 300 steps and both waits together at 900.
                    int frames = 0;
                    while (!sword.Returning && frames++ < 300)
                        game.Step(level);
                    // The point 25 right and 25 below sword.Position ends within 5 units of the
                    // cursor at (600, 200).
                    Assert.True(Vector2.Distance(new Vector2(600, 200), sword.Position + new Vector2(25, 25)) < 5);

                    // A fireball placed on the stopped sword breaks within one step.
                    Projectile fireball = new Projectile(level.Content, sword.Position, sword.Position);
                    level.ProjectileList.Add(fireball);
                    game.Step(level);
                    Assert.True(fireball.HasBroken);

                    while (player.Sword != null && frames++ < 900)
                        game.Step(level);
                    Assert.Null(player.Sword);
                    // The sword is gone from the player once it is back within 30 units of the
                    // player's position.
                    Assert.True(Vector2.Distance(player.Position, sword.Position) < 30);
                }
            });
        }

        [Fact]
        public void HitsCostLootOnce()
        {
            game.Run(() =>
            {
                using (Level level = game.NewLevel())
                {
                    Player player = level.Player;
                    game.Step(level);

                    // A block at the player's right edge on the play floor, which hits within one
                    // step.
                    Obstacle block = new Obstacle(player.CollisionBox.Right, level.PlayBounds.Bottom, level);
                    level.ObstacleList.Add(block);
                    game.Step(level);
                    Assert.True(block.HasHit);
                    // One hit takes 10000 of the starting 100000 loot and adds 6 particles.
                    Assert.Equal(90000, player.Loot);
                    Assert.Equal(6, level.ParticleList.Count);

                    // Within the second after a hit, a new block costs nothing.
                    level.ObstacleList.Add(new Obstacle(player.CollisionBox.Right, level.PlayBounds.Bottom, level));
                    game.Step(level);
                    Assert.Equal(90000, player.Loot);

                    // Past that second, a block still overlapping costs nothing again.
                    game.Step(level, 59);
                    block.Position.X = player.Position.X;
                    game.Step(level);
                    Assert.Equal(0, player.InvulnerabilityTime);
                    Assert.True(block.CollisionBox.Intersects(player.CollisionBox));
                    // The first block has already hit, so even overlapping an unprotected player
                    // it takes nothing more.
                    Assert.Equal(90000, player.Loot);

                    Projectile fireball = new Projectile(level.Content, player.Position, player.Position);
                    level.ProjectileList.Add(fireball);
                    game.Step(level);
                    Assert.True(fireball.HasBroken);
                    // A fireball on the player costs another 10000 and adds 6 more particles, 12
                    // in all.
                    Assert.Equal(80000, player.Loot);
                    Assert.Equal(12, level.ParticleList.Count);
                    // Clearing the protection shows the broken fireball does not hit a second
                    // time.
                    player.InvulnerabilityTime = 0;
                    game.Step(level);
                    Assert.Equal(80000, player.Loot);

                    // 5000 loot against a 10000 hit ends at 0, not below.
                    player.Loot = 5000;
                    player.InvulnerabilityTime = 0;
                    level.ObstacleList.Add(new Obstacle(player.CollisionBox.Right, level.PlayBounds.Bottom, level));
                    game.Step(level);
                    Assert.Equal(0, player.Loot);
                }
            });
        }

        [Fact]
        public void PauseStopsTheLevelAndRestarts()
        {
            game.Run(() =>
            {
                Level level = game.StartLevel();
                Player player = level.Player;

                // Escape during play pauses the level within Game1's frame.
                game.Keys(Keys.Escape);
                game.Frame();
                Assert.True(level.Paused);
                TimeSpan timer = level.LevelTimer;
                Vector2 position = player.Position;
                game.Keys(Keys.D);
                game.Frame();
                game.Frame();
                // Two paused frames with D held change neither the timer nor the player's
                // position.
                Assert.Equal(timer, level.LevelTimer);
                Assert.Equal(position, player.Position);

                // D held with a new Escape unpauses, and in that same frame the timer runs and D
                // moves the player.
                game.Keys(Keys.D, Keys.Escape);
                game.Frame();
                Assert.False(level.Paused);
                Assert.True(level.LevelTimer < timer);
                Assert.True(player.Position.X > position.X);

                game.Keys();
                game.Frame();
                game.Keys(Keys.Escape);
                game.Frame();
                // Loot is changed before the restart, so 100000 below shows a new level and not
                // the old one.
                player.Loot = 50000;
                // Escape held from the pausing frame, with R, restarts instead of unpausing.
                game.Keys(Keys.Escape, Keys.R);
                game.Frame();
                Level restarted = game.CurrentLevel;
                Assert.NotSame(level, restarted);
                Assert.False(restarted.Paused);
                Assert.Equal(100000, restarted.Player.Loot);
                Assert.Equal(120, (int)Math.Ceiling(restarted.LevelTimer.TotalSeconds));

                game.Keys();
                game.Frame();
                game.Keys(Keys.Escape);
                game.Frame();
                // While paused, Escape held with Enter leads to Exit.
                game.Keys(Keys.Escape, Keys.Enter);
                game.Frame();
                Assert.True(game.Exited());
            });
        }

        [Fact]
        public void Endings()
        {
            game.Run(() =>
            {
                // 60000 loot at the end gives the Good ending and 59999 gives Crap.
                Assert.Equal(Ending.Good, WalkOut(60000));
                Assert.Equal(Ending.Crap, WalkOut(59999));

                Level level = game.StartLevel();
                level.Player.Loot = 10000;
                // With 10000 loot, the 10000 cost of a block hit leaves 0, which within two frames
                // gives the Loss screen.
                level.ObstacleList.Add(new Obstacle(level.Player.CollisionBox.Right, level.PlayBounds.Bottom, level));
                game.Frame();
                game.Frame();
                Assert.Equal(GameState.EndingScreen, Game1.state);
                Assert.Equal(Ending.Loss, Game1.ending);

                // A click on the ending screen goes back to the menu.
                game.Click();
                Assert.Equal(GameState.Menu, Game1.state);
            });
        }

        /// <summary>
        /// Runs a level whose timer is out until its ending; a block right of the player shows the
        /// scroll, which must have stopped while the player walked off the left edge.
        /// </summary>
        Ending WalkOut(int loot)
        {
            Level level = game.StartLevel();
            // 0.01 s is less than one frame's 1/60 s, so the timer runs out on the first frame.
            level.LevelTimer = TimeSpan.FromSeconds(0.01);
            level.Player.Loot = loot;
            // Invulnerable, so that the dragon's fireballs leave the loot as set.
            level.Player.InvulnerabilityTime = 1000;
            Obstacle block = new Obstacle(800, level.PlayBounds.Bottom, level);
            level.ObstacleList.Add(block);

            game.Keys();
            // The array's length also caps the loop at 2000 frames.
            float[] blockX = new float[2000];
            int frame = 0;
            while (Game1.state == GameState.Playing && frame < blockX.Length)
            {
                game.Frame();
                blockX[frame++] = block.Position.X;
            }

            Assert.Equal(GameState.EndingScreen, Game1.state);
            // By the ending, the player's collision box is wholly left of the play bounds.
            Assert.True(level.Player.CollisionBox.Right < level.PlayBounds.Left);
            Assert.True(block.Position.X > 1500);
            // Compares the block's x 100 frames before the end with its x on the last frame; equal
            // means the scroll had stopped.
            Assert.Equal(blockX[frame - 100], blockX[frame - 1]);
            return Game1.ending;
        }
    }
}
