/*
 * Owns a content manager for its sprites and sounds, builds the player, cursor and dragon, and
 * keeps lists of enemies, particles, obstacles and projectiles. Each Update toggles pause on
 * Escape. When not paused, it counts a two-minute timer down, updates every object, spawns
 * obstacles and enemies while time remains, and scrolls a looping background. After the timer
 * passes zero the background stops looping. When its end image reaches the left edge, the level
 * enters its end phase and picks an ending once the player leaves on the left. Draw paints the
 * background, the objects and the HUD.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LudumDareGame21
{
    public class Level : IDisposable
    {
        public ContentManager Content;

        public Player Player;
        public Dragon Dragon;
        public Cursor Cursor;

        public Rectangle PlayBounds;

        int LevelIndex;
        public bool Paused;
        Texture2D ScrollingBackground1;
        Texture2D ScrollingBackgroundEnd;
        Texture2D PauseScreen;
        public SoundEffect HitSound;
        public SoundEffect JumpSound;
        Texture2D CoinLargeTexture;
        Texture2D CoinSmallTexture;
        Texture2D ObstacleTexture;

        float ObstacleInterval = 1;
        float EnemyInterval = 1;
        int ScrollSpeed = 2;

        /// <summary>
        /// Counts down from two minutes and is allowed to go negative. Spawning and background
        /// looping continue only while it is zero or above.
        /// </summary>
        public TimeSpan LevelTimer = new TimeSpan( 0, 2, 0 );

        Vector2 BackgroundPos = new Vector2( -800, 0 );
        Vector2 BackgroundEndPos = new Vector2( -800, 0 );

        public List<Enemy> EnemyList = new List<Enemy>();
        public List<Particle> ParticleList = new List<Particle>();
        public List<Obstacle> ObstacleList = new List<Obstacle>();
        public List<Projectile> ProjectileList = new List<Projectile>();


        /// <summary>
        /// Set by UpdateScrollingBackground once the end background is fully in view. It stops
        /// spawning and scrolling, and it is passed to the Player and Dragon updates.
        /// </summary>
        private bool AtEnd;

        public Level( IServiceProvider serviceProvider, int levelIndex )
        {
            LevelIndex = levelIndex;
            Content = new ContentManager( serviceProvider, "Content" );

            InitializeLevel();
        }

        public void Dispose()
        {
            Content.Unload();
        }

        private void InitializeLevel()
        {
            // Covers x 0 to 800 and y 40 to 485. The player is created at x 400 on the bottom
            // edge.
            PlayBounds = new Rectangle( 0, 40, 800, 445 );
            Player = new Player( this, 400, PlayBounds.Bottom );
            Cursor = new Cursor( this );
            // The Dragon constructor shifts it left by its width, so its right edge lines up with
            // x 800, the right side of the play area.
            Dragon = new Dragon( this, new Vector2( 800, 25 ) );

            LoadContent();
        }

        private void LoadContent()
        {
            ScrollingBackground1 = Content.Load<Texture2D>( "Sprites/ScrollingBackground1" );
            ScrollingBackgroundEnd = Content.Load<Texture2D>( "Sprites/ScrollingBackgroundEnd" );
            PauseScreen = Content.Load<Texture2D>( "Sprites/PauseScreen" );
            CoinLargeTexture = Content.Load<Texture2D>( "Sprites/CoinLarge" );
            CoinSmallTexture = Content.Load<Texture2D>( "Sprites/CoinSmall" );
            ObstacleTexture = Content.Load<Texture2D>( "Sprites/BlockSheet" );
            HitSound = Content.Load<SoundEffect>( "Sounds/HitSound" );
            JumpSound = Content.Load<SoundEffect>( "Sounds/JumpSound" );
        }

        public void Update( GameTime gameTime, float elapsed, bool IsWindowActive )
        {
            // Escape flips the pause state on the frame the key goes down. While paused, the rest
            // of Update is skipped, so timers, spawns and movement freeze while Draw keeps showing
            // the scene.
            if ( InputManager.IsKeyTriggered( Microsoft.Xna.Framework.Input.Keys.Escape ) )
            {
                if ( !Paused )
                {
                    Paused = true;
                }
                else
                {
                    Paused = false;
                }
            }

            if ( !Paused )
            {
                LevelTimer -= gameTime.ElapsedGameTime;

                if ( AtEnd )
                {
                    ScrollSpeed = 0;

                    // The ending is chosen once the player's right edge has left the play area on
                    // the left.
                    if ( Player.Position.X + Player.CollisionBox.Width < PlayBounds.Left )
                    {
                        DetermineEnding();
                    }
                }

                // Zero loot ends the game as a loss at once, even before the timer runs out. The
                // rest of this update still runs.
                if ( Player.Loot == 0 )
                {
                    Game1.ending = Ending.Loss;
                    Game1.state = GameState.EndingScreen;
                }

                Player.Update( elapsed, PlayBounds, AtEnd );
                Dragon.Update( elapsed, PlayBounds, AtEnd );
                Cursor.Update( IsWindowActive, PlayBounds );

                UpdateEnemies( elapsed );
                UpdateParticles( elapsed );
                UpdateObstacles( elapsed );
                UpdateProjectiles( elapsed );
                UpdateScrollingBackground();
            }
        }
        private void DetermineEnding()
        {
            // Example: leaving with 60000 loot or more gives the good ending, while 59999 gives
            // the other one.
            if ( Player.Loot >= 60000 )
            {
                Game1.ending = Ending.Good;
            }
            else
            {
                Game1.ending = Ending.Crap;
            }

            Game1.state = GameState.EndingScreen;
        }

        private void UpdateObstacles( float elapsed )
        {
            if ( !AtEnd && LevelTimer.TotalSeconds >= 0 )
            {
                PlaceObstacleRandomly( elapsed );
            }

            // RemoveAt(i--) steps the index back so the element that slides into slot i is not
            // skipped.
            for ( int i = 0; i < ObstacleList.Count; i++ )
            {
                ObstacleList[i].Update( ScrollSpeed );
                if ( ObstacleList[i].CollisionBox.Intersects( Player.CollisionBox ) )
                {
                    // HasHit makes each obstacle cost the player at most one hit. The obstacle
                    // stays in the list until its break animation reports that it is over.
                    if ( !ObstacleList[i].HasHit )
                    {
                        ObstacleList[i].HasHit = true;
                        Player.TakeAHit();
                    }
                }
                if ( ObstacleList[i].BreakTexture.IsAnimationOver )
                {
                    ObstacleList.RemoveAt( i-- );
                }
            }
        }

        private void PlaceObstacleRandomly( float elapsed )
        {
            ObstacleInterval -= elapsed;

            if ( ObstacleInterval <= 0 )
            {
                // New obstacles appear at x 0 on the bottom edge. The first one comes after about
                // one second, because the interval starts at 1.
                ObstacleList.Add( new Obstacle( 0, PlayBounds.Bottom, this ) );
                // Random.Next(2, 6) is exclusive at the top, giving a whole number from 2 to 5
                // seconds.
                ObstacleInterval = Game1.random.Next( 2, 6 );
            }
        }

        private void UpdateProjectiles( float elapsed )
        {
            for ( int i = 0; i < ProjectileList.Count; i++ )
            {
                ProjectileList[i].Update( elapsed, ScrollSpeed );
                if ( ProjectileList[i].CollisionBox.Intersects( Player.CollisionBox ) )
                {
                    if ( !ProjectileList[i].HasBroken )
                    {
                        ProjectileList[i].HasBroken = true;
                        Player.TakeAHit();
                    }
                }

                // Leaving the play area vertically breaks the projectile without hurting the
                // player.
                if ( ProjectileList[i].Position.Y < PlayBounds.Top || ProjectileList[i].Position.Y + ProjectileList[i].CollisionBox.Height > PlayBounds.Bottom )
                {
                    if ( !ProjectileList[i].HasBroken )
                    {
                        ProjectileList[i].HasBroken = true;
                    }
                }

                for ( int j = 0; j < ObstacleList.Count; j++ )
                {
                    if ( ProjectileList[i].CollisionBox.Intersects( ObstacleList[j].CollisionBox ) )
                    {
                        // A projectile and an obstacle cancel each other only if both are still
                        // intact. This also marks the obstacle as hit, so it can no longer hurt
                        // the player.
                        if ( !ObstacleList[j].HasHit && !ProjectileList[i].HasBroken )
                        {
                            ProjectileList[i].HasBroken = true;
                            ObstacleList[j].HasHit = true;
                        }
                    }
                }
                if ( Player.Sword != null )
                {
                    if ( ProjectileList[i].CollisionBox.Intersects( Player.Sword.CollisionBox ) )
                    {
                        ProjectileList[i].HasBroken = true;
                    }
                }

                if ( ProjectileList[i].BreakTexture.IsAnimationOver )
                {
                    ProjectileList.RemoveAt( i-- );
                }
            }
        }

        private void UpdateParticles( float elapsed )
        {
            for ( int i = 0; i < ParticleList.Count; i++ )
            {
                ParticleList[i].Update( elapsed, ScrollSpeed, PlayBounds );

                if ( ParticleList[i].Position.X > PlayBounds.Right )
                {
                    ParticleList.RemoveAt( i-- );
                }
            }
        }

        private void UpdateEnemies( float elapsed )
        {
            if ( !AtEnd && LevelTimer.TotalSeconds >= 0 )
            {
                PlaceEnemyRandomly( elapsed );
            }

            for ( int i = 0; i < EnemyList.Count; i++ )
            {
                EnemyList[i].Update( elapsed, ScrollSpeed, PlayBounds );

                // A live enemy hurts the player on every frame they overlap, because there is no
                // per-enemy flag like the one obstacles have.
                if ( EnemyList[i].CollisionBox.Intersects( Player.CollisionBox ) )
                {
                    if ( EnemyList[i].IsAlive )
                    {
                        Player.TakeAHit();
                    }
                }

                // Removed when faded out or past the right edge of the play area.
                if ( EnemyList[i].color.A <= 0 || EnemyList[i].Position.X > PlayBounds.Right )
                {
                    EnemyList.RemoveAt( i-- );
                }
            }
        }

        private void PlaceEnemyRandomly( float elapsed )
        {
            EnemyInterval -= elapsed;

            if ( EnemyInterval <= 0 )
            {
                // Enemies enter at x -50, just off the left edge. Their height runs from y 65 to
                // 239, that is from Top + 25 up to but not including Top + 200.
                EnemyList.Add( new Enemy( this, -50, Game1.random.Next( PlayBounds.Top + 25, PlayBounds.Top + 200 ) ) );
                // The next delay is a whole number from 1 to 3 plus a fraction under 2, so it lies
                // between 1 and just under 5. For example, 2 + 0.5 gives 2.5.
                EnemyInterval = Game1.random.Next( 1, 4 ) + (float)Game1.random.NextDouble() * 2;
            }
        }

        private void UpdateScrollingBackground()
        {
            // While time remains, the loop background jumps back to -800 when it reaches 0. It
            // moves in steps of 2 from -800, so it lands exactly on 0.
            if ( BackgroundPos.X == 0 && LevelTimer.TotalSeconds >= 0 )
            {
                BackgroundPos.X = -800;
            }

            // After the timer goes negative the reset stops, so BackgroundPos keeps going past 0
            // with the end image trailing 800 behind it. Once the end image reaches x 0 (with the
            // loop image at 800), AtEnd is set. From then on ScrollSpeed is 0, so the else branch
            // is taken every frame.
            if ( BackgroundEndPos.X < 0 )
            {
                BackgroundPos.X += ScrollSpeed;
                BackgroundEndPos.X = BackgroundPos.X - 800;
            }
            else
            {
                AtEnd = true;
            }
        }

        public void Draw( SpriteBatch spriteBatch, SpriteFont Font, float elapsed )
        {
            spriteBatch.Begin();

            // The end image is drawn only once the timer is at or below zero. It is drawn before
            // the loop image, which covers it where they overlap.
            if ( LevelTimer.TotalSeconds <= 0 )
            {
                spriteBatch.Draw( ScrollingBackgroundEnd, BackgroundEndPos, Color.White );
            }

            spriteBatch.Draw( ScrollingBackground1, BackgroundPos, Color.White );
            DrawObstacles( spriteBatch, elapsed );
            DrawParticles( spriteBatch, elapsed );
            DrawProjectiles( spriteBatch, elapsed );
            DrawEnemies( spriteBatch, elapsed );

            Player.Draw( spriteBatch, elapsed );
            Dragon.Draw( spriteBatch );
            Cursor.Draw( spriteBatch );

            DrawHud( spriteBatch, Font );

            spriteBatch.End();
        }

        private void DrawHud( SpriteBatch spriteBatch, SpriteFont Font )
        {
            if ( Paused )
            {
                // With origin (150, 100), the point (150, 100) of the panel image is placed at
                // screen position (400, 300).
                spriteBatch.Draw( PauseScreen, new Vector2( 400, 300 ), null, Color.White, 0, new Vector2( 150, 100 ), 1, SpriteEffects.None, 0 );
                string message = "Press escape again to resume.\nPress 'R' to restart.\nOr press Enter to quit.";
                spriteBatch.DrawString( Font, message, new Vector2( 260, 275 ), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0 );
            }

            spriteBatch.DrawString( Font, "Loot: ", new Vector2( 260, 0 ), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0 );
            spriteBatch.DrawString( Font, "x " + Player.Loot.ToString(), new Vector2( 389, 16 ), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0 );
            spriteBatch.Draw( CoinLargeTexture, new Vector2( 360, 10 ), Color.White );

            // The HUD shows whole seconds left. The value is clamped to 0 because the timer runs
            // below zero after time is up.
            int seconds = (int)LevelTimer.TotalSeconds;
            if ( seconds < 0 )
            {
                seconds = 0;
            }
            spriteBatch.DrawString( Font, "Distance: " + seconds.ToString(), Vector2.Zero, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0 );
        }

        private void DrawProjectiles( SpriteBatch spriteBatch, float elapsed )
        {
            for ( int i = 0; i < ProjectileList.Count; i++ )
            {
                ProjectileList[i].Draw( spriteBatch, elapsed );
                // Passes the pause state to both animations every frame, since Update is skipped
                // while paused.
                ProjectileList[i].Texture.Pause( Paused );
                ProjectileList[i].BreakTexture.Pause( Paused );
            }
        }

        private void DrawObstacles( SpriteBatch spriteBatch, float elapsed )
        {
            for ( int i = 0; i < ObstacleList.Count; i++ )
            {
                ObstacleList[i].Draw( spriteBatch, elapsed );
                ObstacleList[i].BreakTexture.Pause( Paused );
            }
        }

        private void DrawParticles( SpriteBatch spriteBatch, float elapsed )
        {
            for ( int i = 0; i < ParticleList.Count; i++ )
            {
                if ( ParticleList[i] != null )
                {
                    // Only particles of type "Coin" are drawn, using the small coin texture. Other
                    // types are updated but not shown.
                    switch ( ParticleList[i].ParticleType )
                    {
                        case "Coin":
                            {
                                spriteBatch.Draw( CoinSmallTexture, ParticleList[i].Position, Color.White );
                                break;
                            }
                        default: break;
                    }
                }
            }
        }

        private void DrawEnemies( SpriteBatch spriteBatch, float elapsed )
        {
            for ( int i = 0; i < EnemyList.Count; i++ )
            {
                EnemyList[i].Draw( spriteBatch, elapsed );
                EnemyList[i].MovingTexture.Pause( Paused );
            }
        }
    }
}
