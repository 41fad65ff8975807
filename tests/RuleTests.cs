/*
 * Checks the smaller rules under the jobs on the same shared game, each body run on its thread:
 * animation frames counted per call, the sign of an intersection depth, a fireball and a block
 * breaking each other, and spawning tied to the level timer. Level checks use a standalone level
 * from NewLevel, disposed when the check ends.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace LudumDareGame21.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        readonly GameFixture game;

        public RuleTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void AnimationAdvancesOneFrameACallAndWraps()
        {
            game.Run(() =>
            {
                AnimatedTexture strip = new AnimatedTexture(Vector2.Zero, 0, 1, 0);
                strip.Load(game.Game.Content, "Sprites/BlockBreak", 2, 10);
                // Two calls end the animation and one does not, so the count of calls decides it
                // and not the 0.15 passed.
                strip.UpdateFrame(0.15f);
                Assert.False(strip.IsAnimationOver);
                strip.UpdateFrame(0.15f);
                Assert.True(strip.IsAnimationOver);

                strip.Load(game.Game.Content, "Sprites/FireballBreak", 2, 10);
                strip.IsAnimationOver = false;
                // After a reload and reset, a call with a full second passed still does not end
                // it.
                strip.UpdateFrame(1f);
                Assert.False(strip.IsAnimationOver);
                strip.Pause(true);
                // A paused call does not count toward the end.
                strip.UpdateFrame(1f);
                Assert.False(strip.IsAnimationOver);
                strip.Pause(false);
                // The next unpaused call ends it even with 0 elapsed.
                strip.UpdateFrame(0f);
                Assert.True(strip.IsAnimationOver);
            });
        }

        [Fact]
        public void IntersectionDepthSignGivesTheSide()
        {
            game.Run(() =>
            {
                using (Level level = game.NewLevel())
                {
                    Rectangle bat = new Rectangle(100, 100, 50, 40);
                    // Centres 155 and 125 are 30 apart against half-widths summing to 50, giving
                    // 20; centres 125 and 120 against 45 give 40. A centre right of or below the
                    // bat's gives positive depths.
                    Assert.Equal(new Vector2(20, 40), level.Player.GetIntersectionDepth(new Rectangle(130, 100, 50, 50), bat));
                    Assert.Equal(new Vector2(-20, -30), level.Player.GetIntersectionDepth(new Rectangle(70, 80, 50, 50), bat));
                    // Centres exactly 50 apart, the sum of the half-widths, count as no overlap
                    // and give zero.
                    Assert.Equal(Vector2.Zero, level.Player.GetIntersectionDepth(new Rectangle(150, 100, 50, 50), bat));
                }
            });
        }

        [Fact]
        public void FireballAndBlockBreakEachOtherOnce()
        {
            game.Run(() =>
            {
                using (Level level = game.NewLevel())
                {
                    Obstacle block = new Obstacle(200, level.PlayBounds.Bottom, level);
                    Projectile fireball = new Projectile(level.Content, new Vector2(160, 440), new Vector2(160, 440));
                    Projectile second = new Projectile(level.Content, new Vector2(170, 450), new Vector2(170, 450));
                    level.ObstacleList.Add(block);
                    level.ProjectileList.Add(fireball);
                    level.ProjectileList.Add(second);
                    game.Step(level);

                    Assert.True(block.HasHit);
                    Assert.True(fireball.HasBroken);
                    // The block breaks only the first fireball, and the second one, also close by,
                    // stays whole.
                    Assert.False(second.HasBroken);
                    // A block and a fireball meeting cost the player nothing.
                    Assert.Equal(100000, level.Player.Loot);
                }
            });
        }

        [Fact]
        public void SpawningRunsWithTheTimerAndTheDragonFires()
        {
            game.Run(() =>
            {
                using (Level level = game.NewLevel())
                {
                    // 61 steps at 1/60 s is just over a second of timer, enough for blocks and
                    // bats to appear.
                    game.Step(level, 61);
                    Assert.NotEmpty(level.ObstacleList);
                    Assert.NotEmpty(level.EnemyList);

                    int frames = 0;
                    // Waits up to 20 seconds of steps for a projectile to appear.
                    while (level.ProjectileList.Count == 0 && frames++ < 60 * 20)
                        game.Step(level);
                    Assert.NotEmpty(level.ProjectileList);
                }

                using (Level level = game.NewLevel())
                {
                    level.LevelTimer = TimeSpan.FromSeconds(0.01);
                    // With the timer already out, 300 steps spawn no blocks and no bats.
                    game.Step(level, 300);
                    Assert.Empty(level.ObstacleList);
                    Assert.Empty(level.EnemyList);
                }
            });
        }
    }
}
