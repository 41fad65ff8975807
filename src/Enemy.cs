/*
 * A bat that drifts right while easing back to its starting height and dives once when the player
 * is horizontally close. Once killed, it falls under gravity with a spin, lands, scrolls with the
 * level and fades out. The Player's sword check kills it by setting IsAlive, Velocity and
 * DeathSpinLeft. Each Update ends by re-centring CollisionBox on Position, so Position is the
 * middle of the sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LudumDareGame21
{
    public class Enemy
    {
        protected Level level;
        public Vector2 Position;
        Vector2 OriginalPosition;
        Vector2 OriginOffset;

        public Vector2 Velocity;

        public AnimatedTexture MovingTexture;

        public bool DeathSpinLeft;

        public Level Level
        {
            get { return level; }
        }

        /// <summary>
        /// A 50x40 box, so OriginOffset is (25, 20) and the sprite is drawn centred on Position.
        /// </summary>
        public Rectangle CollisionBox = new Rectangle(0, 0, 50, 40);

        public Color color = Color.White;

        bool Attacking = false;
        /// <summary>
        /// Set on the first dive and never cleared, so each bat dives only once.
        /// </summary>
        bool HasAttacked = false;

        public bool IsAlive = true;

        public Enemy(Level Level, int x, int y)
        {
            level = Level;
            Position = new Vector2(x, y);
            OriginalPosition = Position;
            OriginOffset = new Vector2(CollisionBox.Width / 2, CollisionBox.Height / 2);
            Load();
        }

        public void Load()
        {
            MovingTexture = new AnimatedTexture(OriginOffset, 0f, 1f, 0);
            // A single-frame strip, so the frame index always wraps back to 0.
            MovingTexture.Load(level.Content, "Sprites/Bat", 1, 2);
        }

        public void Update(float elapsed, int scrollSpeed, Rectangle playBounds)
        {
            if (!IsAlive)
            {
                // At the top limit of y = 25 a falling bat is pushed back down with speed 1, and
                // its sideways speed is halved.
                if (Position.Y <= 25)
                {
                    Position.Y = 25;
                    Velocity.Y = 1f; 
                    Velocity.X = Velocity.X / 2;
                }

                // The resting line is a quarter of the box height (10) above the bottom; alpha
                // drops by 5 per update, so from 255 it reaches exactly 0 after 51 updates.
                if (Position.Y >= (playBounds.Bottom - CollisionBox.Height/4))
                {
                    if(color.A > 0)
                    color.A -= 5;

                    Position.Y = (playBounds.Bottom - CollisionBox.Height/4); 
                    Position.X += scrollSpeed;
                }
                else
                {
                    Position.Y += Velocity.Y;
                    // Gravity adds 6 per second to a velocity that is applied once per update.
                    Velocity.Y += 6 * elapsed;

                    // Both branches move X the same way; only the spin direction differs, and it
                    // follows the side the sword hit from.
                    if (DeathSpinLeft == false)
                    {
                        Position.X += Velocity.X;
                        MovingTexture.Rotation += (3 * elapsed);
                    }
                    else
                    {
                        Position.X += Velocity.X;
                        MovingTexture.Rotation -= (3 * elapsed);
                    }
                }
            }
            else
            {

                // A dive ends when the bat reaches the resting line.
                if (Attacking && Position.Y >= (playBounds.Bottom - CollisionBox.Height/4))
                {
                   Attacking = false;
                }

                if (!Attacking)
                    Position.Y += ((OriginalPosition.Y - Position.Y) * elapsed);

                if (Attacking)
                {
                    // Dive speed is fixed per update and does not depend on elapsed time.
                    Position.Y += 8;
                    Position.X += 2;
                }
                else if (!HasAttacked && level.Player.Position.X - Position.X < 10 && level.Player.Position.X - Position.X > -10)
                {
                    Attacking = true;
                    HasAttacked = true;
                }
                else
                    Position.X += 2;
            }

            CollisionBox.X = (int)(Position.X - OriginOffset.X);
            CollisionBox.Y = (int)(Position.Y - OriginOffset.Y);
        }

        public void Draw(SpriteBatch spriteBatch, float elapsed)
        {
            MovingTexture.DrawFrame(spriteBatch, Position, color , elapsed, false);
        }
    }
}
