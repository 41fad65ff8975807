/*
 * A particle that eases sideways toward a random target near its spawn point while falling with
 * growing speed. Once it reaches the floor it stays there and scrolls with the level. Only the
 * "Coin" type sets a height; other types use 0, so they rest exactly on the bottom edge.
 */
using Microsoft.Xna.Framework;

namespace LudumDareGame21
{
    public class Particle
    {
        public Vector2 Position;
        Vector2 Target;
        public Vector2 Velocity;

        public string ParticleType;

        bool OnFloor;

        int Height;

        public Particle(Point position, string type)
        {
            ParticleType = type;
            if (ParticleType == "Coin")
                Height = 13;
           
            Position = new Vector2(position.X, position.Y);
            // Random.Next excludes its upper bound, so the target is -100 to 99 pixels across and
            // -100 to 19 pixels vertically from the spawn point.
            Target = new Vector2((position.X + Game1.random.Next(-100, 100)), (position.Y + Game1.random.Next(-100, 20)));
        }

        public void Update(float elapsed, int scrollSpeed, Rectangle playBounds)
        {
            if (!OnFloor && (Position.Y + Height) <= playBounds.Bottom)
            {
                // This adds an extra upward pull of 5% of the gap while velocity is above it; with
                // a target 50 pixels up and velocity 0, 0 > -2.5, so the particle moves up 2.5.
                if (Velocity.Y > (Target.Y - Position.Y) * .05f)
                {
                    Position.Y += (Target.Y - Position.Y) * .05f;
                }

                Position.X += (Target.X - Position.X) * .05f;

                Position.Y += Velocity.Y;
                Velocity.Y += 10 * elapsed;
            }
            else
            {
                // OnFloor is never cleared, so a landed particle only scrolls from then on.
                OnFloor = true;
                Position.Y = playBounds.Bottom - Height; 
                Position.X += scrollSpeed;
            }
        }
    }
}
