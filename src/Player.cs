/*
 * Controls the player: it reads keys to run and jump, applies gravity, clamps to the play area,
 * throws a sword toward the cursor and loses loot when hit. Update handles movement, then the
 * sword, then the invulnerability timer, in that order. While a sword is out it is updated with
 * this player and checked against each living enemy. A hit enemy is marked dead and given the
 * sword's speed. Draw draws the sword under the player and then matches both animations' pause
 * state to level.Paused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LudumDareGame21
{
    public class Player
    {
        protected Level level;

        public Level Level
        {
            get { return level; }
        }
        public Vector2 Position;
        Vector2 Movement;
        Vector2 Velocity;

        public AnimatedTexture RunTexture;

        bool OnGround; 

        /// <summary>
        /// Sized to one frame of the run strip and moved to Position at the end of each movement
        /// step.
        /// </summary>
        public Rectangle CollisionBox;

        Color color = Color.White;

        /// <summary>
        /// Seconds left in which hits are ignored and the sprite is drawn partly transparent.
        /// </summary>
        public float InvulnerabilityTime;

        public Sword Sword;
        AnimatedTexture SwordTexture;

        public int Loot;

        public Player(Level level, int x, int y)
        {
            this.level = level;

            RunTexture = new AnimatedTexture(Vector2.Zero, 0f ,1f ,0f);
            RunTexture.Load(level.Content, "Sprites/PlayerRun", 2, 5);

            SwordTexture = new AnimatedTexture(Vector2.Zero, 0f, 1f, 0f);
            SwordTexture.Load(level.Content, "Sprites/SwordTexture", 4, 5);

            // Width is the run strip's width over its 2 frames.
            CollisionBox = new Rectangle(0, 0, RunTexture.Texture.Width / RunTexture.framecount, RunTexture.Texture.Height);

            // (x, y) is taken as the bottom centre of the player.
            Position = new Vector2(x - (CollisionBox.Width / 2), y - CollisionBox.Height);

            // Each hit removes 10000, so ten hits empty this starting amount.
            Loot = 100000;

            InvulnerabilityTime = 0;
        }

        public void Update(float elapsed, Rectangle playBounds, bool atEnd)
        {
            HandleMovement(elapsed, playBounds, atEnd);
            HandleSword(elapsed);
            HandleInvulnerability(elapsed);
        }

        private void HandleInvulnerability(float elapsed)
        {
            InvulnerabilityTime -= (elapsed);

            // The timer stops at 0; alpha is 200 while it runs and 255 after.
            if (InvulnerabilityTime < 0.0f)
            {
                color.A = 255;
                InvulnerabilityTime = 0.0f;
            }
            else
                color.A = 200;
        }

        public void TakeAHit()
        {
            if (InvulnerabilityTime <= 0.0f)
            {
                if (Loot > 0)
                {
                    // i runs from 0 to 5 inclusive, so six coin particles spawn at the box centre,
                    // but only while some loot remains.
                    for (int i = 0; i <= 5; i++)
                        level.ParticleList.Add(new Particle(CollisionBox.Center, "Coin"));
                }
                Loot -= 10000;
                InvulnerabilityTime = 1.0f;
                level.HitSound.Play();

                // Loot never goes below 0.
                if (Loot < 0)
                    Loot = 0;
            }
        }

        private void HandleSword(float elapsed)
        {
            if (this.Sword != null)
            {
                this.Sword.Update(this, level.PlayBounds, elapsed);
                SwordCollisionCheck();
            }
            else
            {
                // A new throw is only possible while no sword is out.
                if (InputManager.IsMouseButtonTriggered("Left"))
                    ThrowSword();
            }
        }

        private void HandleMovement(float elapsed, Rectangle playBounds, bool atEnd)
        {
            Movement = Vector2.Zero;

            // D is checked after A, so holding both moves right by 3; running left is slower, at 2
            // per update.
            if (InputManager.IsKeyPressed(Keys.A)) 
                Movement.X = -2;

            if (InputManager.IsKeyPressed(Keys.D)) 
                Movement.X = 3;

            // A jump needs OnGround and gives an upward speed of 4 pixels per update.
            if (InputManager.IsKeyTriggered(Keys.W) && OnGround)
            {
                Velocity.Y = -4;
                OnGround = false;
                level.JumpSound.Play();
            }

            // At the end, movement is forced left whatever keys are held, and the X clamp below is
            // skipped, so the player can leave the play area.
            if (atEnd == true)
                Movement.X = -2;

            Velocity.Y += 6 * elapsed;

            // Vertical movement is rounded to whole pixels; with elapsed 0.016, gravity adds about
            // 0.1 per update, so a jump of -4 stays at -4 pixels for the first updates.
            Movement.Y += (float)Math.Round(Velocity.Y, 0);

            Position += Movement;

            if (!atEnd)
                Position.X = MathHelper.Clamp(Position.X, playBounds.Left, playBounds.Right - CollisionBox.Width);

            Position.Y = MathHelper.Clamp(Position.Y, playBounds.Top, playBounds.Bottom - CollisionBox.Height);

            // On the floor, velocity is reset to 1 so gravity cannot build up, and the clamp above
            // keeps the player resting on the bottom.
            if (Position.Y >= (playBounds.Bottom - CollisionBox.Height))
            {
                Velocity.Y = 1;
                OnGround = true;
            }

            CollisionBox.Location = new Point((int)Position.X, (int)Position.Y);
        }

        public void ThrowSword()
        {
            if (this.Sword == null)
                this.Sword = new Sword(Position, level.Cursor.Position);
        }

        public void NullifySword()
        {
            this.Sword = null;
        }

        private void SwordCollisionCheck()
        {
            for (int i = 0; i < level.EnemyList.Count; i++)
            {
                if (level.EnemyList[i] != null && this.Sword != null && level.EnemyList[i].IsAlive)
                {
                    if (this.Sword.CollisionBox.Intersects(level.EnemyList[i].CollisionBox))
                    {          
                        // A positive X depth means the sword's centre is right of the enemy's, so
                        // the bat spins left.
                        if (GetIntersectionDepth(this.Sword.CollisionBox, level.EnemyList[i].CollisionBox).X > 0.0f)
                            level.EnemyList[i].DeathSpinLeft = true;
                        else
                            level.EnemyList[i].DeathSpinLeft = false;

                        // The dead bat takes the sword's speed as its falling velocity.
                        level.EnemyList[i].Velocity.Y = this.Sword.SwordSpeed.Y;
                        level.EnemyList[i].Velocity.X = this.Sword.SwordSpeed.X;
                        level.EnemyList[i].IsAlive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the signed overlap of two rectangles, or zero when they do not overlap; A at x 0
        /// and B at x 10, both 20 wide, have centres 10 and 20, so depthX = -20 - (-10) = -10, and
        /// the sign shows which way A lies.
        /// </summary>
        public Vector2 GetIntersectionDepth(Rectangle rectA, Rectangle rectB)
        {
            float halfWidthA = rectA.Width / 2.0f;
            float halfHeightA = rectA.Height / 2.0f;
            float halfWidthB = rectB.Width / 2.0f;
            float halfHeightB = rectB.Height / 2.0f;

            Vector2 centreA = new Vector2(rectA.Left + halfWidthA, rectA.Top + halfHeightA);
            Vector2 centreB = new Vector2(rectB.Left + halfWidthB, rectB.Top + halfHeightB);

            float distanceX = centreA.X - centreB.X;
            float distanceY = centreA.Y - centreB.Y;
            float minDistanceX = halfWidthA + halfWidthB;
            float minDistanceY = halfHeightA + halfHeightB;

            if (Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
                return Vector2.Zero;

            float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
            float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;

            return new Vector2(depthX, depthY);
        }

        public void Draw(SpriteBatch spriteBatch, float elapsed)
        {
            if (this.Sword != null)
                SwordTexture.DrawFrame(spriteBatch, Sword.Position, Color.White, elapsed, false);

            RunTexture.DrawFrame(spriteBatch, Position, color, elapsed, false);

            // Pause is set after drawing, so it takes effect from the next DrawFrame, which is
            // also where the frames advance.
            RunTexture.Pause(level.Paused);
            SwordTexture.Pause(level.Paused);
        }
    }
}
