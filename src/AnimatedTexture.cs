/*
 * Plays a horizontal sprite strip by slicing its texture into equal-width frames and drawing the
 * current frame with a fixed origin, rotation, scale and layer depth. Load must run before any
 * draw, since it sets the texture, frame count and time per frame. Each public DrawFrame call
 * draws and then advances the timer through UpdateFrame, so the animation only moves while it is
 * being drawn. Pause, Reset and SetFrame change the frame index and timer that drawing and
 * updating share.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LudumDareGame21
{
    public class AnimatedTexture
    {
        /// <summary>
        /// Number of equal-width frames in the strip; it is both the divisor for frame width and
        /// the modulus that wraps the frame index.
        /// </summary>
        public int framecount;
        public Texture2D Texture;

        float TimePerFrame;
        int Frame;
        float TotalElapsed;
        bool Paused;
        public bool IsAnimationOver;

        public float Rotation, Scale, Depth;
        public Vector2 Origin;

        public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth)
        {
            Origin = origin;
            Rotation = rotation;
            Scale = scale;
            Depth = depth;
        }

        public void Load(ContentManager content, string asset, int frameCount, int framesPerSec)
        {
            framecount = frameCount;
            Texture = content.Load<Texture2D>(asset);
            // Seconds per frame; for example 5 frames per second gives 0.2.
            TimePerFrame = 1.0f / framesPerSec;
            Frame = 0;
            TotalElapsed = 0;
            Paused = false;
        }

        public void UpdateFrame(float elapsed)
        {
            if (Paused)
                return;
            TotalElapsed += elapsed;
            // At most one frame advances per call, and the leftover time is kept by subtracting
            // rather than zeroing, so timing stays even across uneven calls.
            if (TotalElapsed > TimePerFrame)
            {
                Frame++;

                // The flag is set when the index reaches framecount, before it wraps; with 2
                // frames the steps go 0 to 1, then to 2, which sets the flag and wraps to 0.
                if (Frame == framecount)
                    IsAnimationOver = true;

                Frame = Frame % framecount;
                TotalElapsed -= TimePerFrame;
            }
        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, Color color, float elapsed, bool isFlipped)
        {
            DrawFrame(batch, Frame, screenPos, color, elapsed, isFlipped);
        }

        private void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos, Color color, float elapsed, bool isFlipped)
        {
            // Integer division gives the frame width; a 200-pixel strip with 4 frames gives 50, so
            // frame 2 starts at x = 100.
            int FrameWidth = Texture.Width / framecount;
            Rectangle sourcerect = new Rectangle(FrameWidth * frame, 0, FrameWidth, Texture.Height);

            switch (isFlipped)
            {
                case false:
                    batch.Draw(Texture, screenPos, sourcerect, color, Rotation, Origin, Scale, SpriteEffects.None, Depth);
                    break;
                case true:
                    batch.Draw(Texture, screenPos, sourcerect, color, Rotation, Origin, Scale, SpriteEffects.FlipHorizontally, Depth);
                    break;
            }
            
            // Advancing after drawing means time only builds up while the texture is drawn.
            UpdateFrame(elapsed);
        }

        public bool IsPaused
        {
            get { return Paused; }
        }

        public void Reset()
        {
            Frame = 0;
            TotalElapsed = 0f;
        }

        public void Pause(bool paused)
        {
            Paused = paused;
        }

        public void SetFrame(int frame) 
        {
            Frame = frame;
            TotalElapsed = 0f;
        }
    }
}
