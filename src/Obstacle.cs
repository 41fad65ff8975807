/*
 * A 50x50 block that scrolls with the level and, once HasHit is set, draws a two-frame break
 * animation in place of its static texture. The constructor takes (x, y) as the block's
 * bottom-right corner. Update moves the block and keeps CollisionBox at its truncated position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LudumDareGame21
{
    public class Obstacle
    {
        public Vector2 Position;
        public Rectangle CollisionBox;
        private Texture2D Texture;
        public AnimatedTexture BreakTexture;
        public bool HasHit;

        public Obstacle(int x, int y, Level level)
        {
            CollisionBox = new Rectangle(0, 0, 50, 50);

            // The corner becomes the top-left; (300, 550) gives a block at (250, 500).
            Position = new Vector2(x - CollisionBox.Width, y - CollisionBox.Height);

            Texture = level.Content.Load<Texture2D>("Sprites/BlockSheet");

            BreakTexture = new AnimatedTexture(Vector2.Zero, 0, 1f ,0);
            // 2 frames at 10 per second, 0.1 seconds each; it only advances while it is drawn
            // through DrawFrame.
            BreakTexture.Load(level.Content, "Sprites/BlockBreak", 2, 10);
        }

        public void Update(int scrollSpeed)
        {
            Position.X += scrollSpeed;

            // The box takes the truncated integer position, so it can lag the drawn sprite by
            // under a pixel.
            CollisionBox.Location = new Point((int)Position.X, (int)Position.Y);
        }

        public void Draw(SpriteBatch spriteBatch, float elapsed)
        {
            switch (this.HasHit)
            {
                case false:
                    spriteBatch.Draw(Texture, Position, Color.White);
                    break;
                case true:
                    BreakTexture.DrawFrame(spriteBatch, this.Position, Color.White, elapsed, false);
                    break;
            }         
        }
    }
}
