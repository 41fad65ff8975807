/*
 * Drives a software cursor from mouse movement: each active update reads the pointer's offset from
 * the window point (400, 300), adds it to Position and puts the pointer back there, then clamps
 * Position inside the play area. Draw renders the cursor texture at that position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LudumDareGame21
{
    public class Cursor
    {
        Texture2D BasicCursor;
        public Vector2 Position;

        public Cursor(Level level)
        {
            Position = new Vector2(400, 300);
            Mouse.SetPosition(400, 300);
            BasicCursor = level.Content.Load<Texture2D>("Sprites/BasicCursor");
        }

        public void Update(bool IsWindowActive, Rectangle playBounds)
		{
			if (IsWindowActive)
			{
				// Position gathers the offset from the centre, and re-centring the pointer means
				// the next offset is also measured from there.
				Mouse.SetPosition(400,300);
				Position.X += (InputManager.CurrentMouseState.X - 400);
				Position.Y += (InputManager.CurrentMouseState.Y - 300);
			}	

			// A 25-pixel margin keeps the cursor inside each edge of the play area, even while the
			// window is inactive.
			Position.X = MathHelper.Clamp(Position.X, playBounds.Left + 25, playBounds.Right - 25);
			Position.Y = MathHelper.Clamp(Position.Y, playBounds.Top + 25, playBounds.Bottom - 25);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(BasicCursor, Position, Color.White);
        }
    }
}
