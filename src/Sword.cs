/*
 * A thrown sword that eases toward a target point and then eases back to the player, who removes
 * it through NullifySword when it gets close. Each update also records the step taken as a speed
 * clamped to 7 per axis. It keeps the sword's 50 by 50 box inside the play area.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LudumDareGame21
{
    public class Sword
    {
        public Vector2 Position;
        public Vector2 Target;
        public Vector2 SwordSpeed;

        public Rectangle CollisionBox = new Rectangle(0, 0, 50, 50);

        public bool Returning;

        private float MoveSpeed;
        private float ReturnSpeed;

        public Sword( Vector2 position, Vector2 target )
        {
            Position = position;
            Target = target;

            MoveSpeed = 0.03f;
            ReturnSpeed = 0f;
        }

        public void Update( Player player, Rectangle playBounds, float elapsed )
        {
            // The sword turns back once its box centre is strictly within 2 pixels of the target
            // on both axes.
            if ( ( Target.X - ( Position.X + CollisionBox.Width / 2 ) < 2 &&
                   Target.Y - ( Position.Y + CollisionBox.Height / 2 ) < 2 &&
                   Target.X - ( Position.X + CollisionBox.Width / 2 ) > -2 &&
                   Target.Y - ( Position.Y + CollisionBox.Height / 2 ) > -2 ) )
            {
                Returning = true;
            }

            if ( !Returning )
            {
                SwordSpeed = ( Target - ( Position + new Vector2( 25, 25 ) ) ) * MoveSpeed;
                Position += ( Target - ( Position + new Vector2( 25, 25 ) ) ) * MoveSpeed;
                // Each step covers a growing fraction of the remaining distance. It starts at 3%
                // and rises by elapsed/12 per update, so the sword speeds up as it closes in.
                MoveSpeed += elapsed / 12;
            }
            else
            {
                SwordSpeed = ( player.Position - Position ) * ReturnSpeed;
                Position += ( player.Position - Position ) * ReturnSpeed;
                // ReturnSpeed starts at 0, so the first returning update does not move the sword.
                // The closeness check below compares top-left corners within 20 pixels.
                ReturnSpeed += elapsed / 12;

                if ( Returning )
                {
                    if ( ( ( player.Position.X - Position.X < 20 ) && ( player.Position.Y - Position.Y < 20 ) && ( player.Position.X - Position.X > -20 ) && ( player.Position.Y - Position.Y > -20 ) ) )
                    {
                        player.NullifySword();
                    }
                }
            }

            SwordSpeed.X = MathHelper.Clamp( SwordSpeed.X, -7, 7 );
            SwordSpeed.Y = MathHelper.Clamp( SwordSpeed.Y, -7, 7 );

            Position.X = MathHelper.Clamp( Position.X, playBounds.Left, playBounds.Right - CollisionBox.Width );
            Position.Y = MathHelper.Clamp( Position.Y, playBounds.Top, playBounds.Bottom - CollisionBox.Height );

            CollisionBox.Location = new Point( (int)Position.X, (int)Position.Y );
        }
    }
}
