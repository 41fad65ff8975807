/*
 * A level enemy that moves up and down at the right of the play area, fires projectiles aimed near
 * the player while the level runs, and flies off to the right once the level reaches its end.
 * Touching it costs the player a hit on each frame they overlap.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace LudumDareGame21
{
    public class Dragon
    {
        protected Level level;
        public Level Level
        {
            get { return level; }
        }

        Texture2D DragonTexture;

        Vector2 Position;
        Vector2 Movement;

        public Rectangle CollisionBox;

        /// <summary>
        /// The first delay is a whole number from 4 to 9, because Next excludes its upper bound.
        /// </summary>
        float FireballInterval = Game1.random.Next( 4, 10 );

        public Dragon( Level level, Vector2 position )
        {
            this.level = level;

            DragonTexture = level.Content.Load<Texture2D>( "Sprites/Dragon" );
            CollisionBox = new Rectangle( 0, 0, DragonTexture.Width, DragonTexture.Height );

            Position = new Vector2( position.X - CollisionBox.Width, position.Y );
        }


        public void Update( float elapsed, Rectangle playBounds, bool atEnd )
        {
            if ( Position.Y <= playBounds.Top )
            {
                Movement.Y = 2;
            }

            if ( Position.Y + CollisionBox.Height >= playBounds.Bottom )
            {
                // This adds instead of setting. Arriving at the bottom with a speed of 2 first
                // brings the speed to 0, then to -2 on the next frame, which sends the dragon back
                // up.
                Movement.Y += -2;
            }

            if ( atEnd )
            {
                Movement.X = 2;
                Movement.Y = 0;
            }

            CollisionBox.Location = new Point( (int)Position.X, (int)Position.Y );

            Position += Movement;

            // A shot needs the dragon's bottom edge at or above y 300. While any condition fails,
            // the interval keeps counting below zero, so the shot comes as soon as all conditions
            // hold.
            if ( !atEnd && level.LevelTimer.TotalSeconds != 0 && FireballInterval <= 0 && Position.Y + CollisionBox.Height <= 300 )
            {
                level.ProjectileList.Add( new Projectile( level.Content, new Vector2( CollisionBox.Left, CollisionBox.Center.Y ), new Vector2( level.Player.CollisionBox.Center.X + Game1.random.Next( -25, 25 ), level.Player.CollisionBox.Center.Y + Game1.random.Next( -25, 25 ) ) ) );
                FireballInterval = Game1.random.Next( 3, 9 );
            }
            else
            {
                FireballInterval -= elapsed;
            }

            if ( CollisionBox.Intersects( level.Player.CollisionBox ) )
            {
                level.Player.TakeAHit();
            }
        }

        public void Draw( SpriteBatch spriteBatch )
        {
            spriteBatch.Draw( DragonTexture, Position, Color.White );
        }
    }
}
