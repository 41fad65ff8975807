/*
 * A fireball that flies in a straight line from its start toward a target point. Once it is marked
 * broken, it plays a break animation while drifting with the scroll. The level checks its box for
 * hits and removes it when the break animation ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LudumDareGame21
{
    public class Projectile
    {
        public Vector2 Position;
        Vector2 Target;
        float MoveSpeed = .5f;
        public Rectangle CollisionBox;

        public AnimatedTexture Texture;
        public AnimatedTexture BreakTexture;

        public bool HasBroken;

        public Projectile( ContentManager content, Vector2 position, Vector2 target )
        {
            Position = position;
            // This stores the offset from start to target, not the point itself. Moving by offset
            // × 0.5 × elapsed reaches the target once elapsed has summed to 2, and the fireball
            // then keeps going.
            Target = target - Position;

            Texture = new AnimatedTexture( Vector2.Zero, 0, 1, 0 );
            Texture.Load( content, "Sprites/Fireball", 2, 10 );

            BreakTexture = new AnimatedTexture( Vector2.Zero, 0, 1, 0 );
            BreakTexture.Load( content, "Sprites/FireballBreak", 2, 10 );

            // The width divides the sheet by its frame count, so the box fits one frame.
            CollisionBox = new Rectangle( 0, 0, Texture.Texture.Width / Texture.framecount, Texture.Texture.Height );
        }

        public void Update( float elapsed, int scrollSpeed )
        {
            if ( !HasBroken )
            {
                Position += Target * MoveSpeed * elapsed;
                CollisionBox.Location = new Point( (int)Position.X, (int)Position.Y );
            }
            else
            {
                Position.X += scrollSpeed;
            }
        }

        public void Draw( SpriteBatch spriteBatch, float elapsed )
        {
            switch ( HasBroken )
            {
                case false:
                    Texture.DrawFrame( spriteBatch, Position, Color.White, elapsed, false );
                    break;
                case true:
                    BreakTexture.DrawFrame( spriteBatch, Position, Color.White, elapsed, false );
                    break;
            }


        }
    }
}
