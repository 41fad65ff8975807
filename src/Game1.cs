/*
 * Runs the game as a state machine over GameState: a menu, a help screen, play and an ending
 * screen. Update refreshes input once, then handles each state in turn, and Draw picks one screen
 * by the current state. A Level is created when the menu is clicked or when R is pressed while
 * paused. It is disposed on restart, on leaving the ending screen and on unload. The state, ending
 * and random fields are public and static, so other classes can read or set them. Particle uses
 * random, and the ending screen reads ending and the level's player loot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LudumDareGame21
{
    public enum GameState { Menu, Help, Playing, EndingScreen, };
    /// <summary>
    /// Picks the ending background and text; Loss shows no coin count.
    /// </summary>
    public enum Ending { Good, Crap, Loss, };

    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public static GameState state = GameState.Menu;
        public static Ending ending;
        /// <summary>
        /// One shared generator; Particle uses it to pick scatter targets.
        /// </summary>
        public static Random random = new Random();
        Level level;

        SpriteFont Font;
        SoundEffect SelectSound;
        float elapsed;
        Texture2D MenuTexture, BlackBar, BlackBar2, GoodEnding, CrapEnding, LossEnding;

        protected override void Initialize()
        {
            base.Initialize();
        }

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // An 800x600 back buffer, so 400 and 300, used for centring text here and in Cursor,
            // are half of these sizes.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;

            Window.Title = "Cave Runner";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            MenuTexture = Content.Load<Texture2D>("Sprites/menu");
            BlackBar = Content.Load<Texture2D>("Sprites/BlackBar");
            BlackBar2 = Content.Load<Texture2D>("Sprites/BlackBar2");
            GoodEnding = Content.Load<Texture2D>("Sprites/DecentEnding");
            CrapEnding = Content.Load<Texture2D>("Sprites/CrapEnding");
            LossEnding = Content.Load<Texture2D>("Sprites/LoseEnding");

            Font = Content.Load<SpriteFont>("Font/bitmapFont");
            SelectSound = Content.Load<SoundEffect>("Sounds/SelectSound");
        }

        protected override void UnloadContent()
        {
            if (level != null) level.Dispose();
        }

        protected override void Update(GameTime gameTime)
        {

            // Stored in a field so Draw passes the same elapsed time to the level, which drives
            // animation timing.
            elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Runs first, so every input check below in this update sees the same input state.
            InputManager.Update();

            if (state == GameState.Playing && level != null)
            {
                // While paused, R replaces the level with a new one built the same way as from the
                // menu, and Enter quits.
                if (level != null && level.Paused)
                {
                    if (InputManager.IsKeyTriggered(Keys.R))
                    {
                        level.Dispose();
                        level = null;
                        level = new Level(Services, 0);
                    }

                    if (InputManager.IsKeyTriggered(Keys.Enter)) Exit();
                }
                // The level is updated whether or not it is paused, and after any restart, so a
                // new level gets its first update in the same frame.
                level.Update(gameTime, elapsed, IsActive);

                // The system pointer shows only while the level is paused.
                IsMouseVisible = level.Paused;
            }

            // These are separate ifs, so a state set by an earlier block is handled by a later one
            // in the same update; for example, F1 here sets Help and the Help block then runs at
            // once.
            if (state == GameState.Menu)
            {
                IsMouseVisible = true;
                if (InputManager.IsKeyTriggered(Keys.Escape)) Exit();

                if (InputManager.IsMouseButtonTriggered("Left"))
                {
                    SelectSound.Play();
                    // Each start builds a new Level, so no play state carries over from an earlier
                    // run.
                    level = new Level(Services, 0);
                    state = GameState.Playing;
                }

                if (InputManager.IsKeyTriggered(Keys.F1))
                {
                    SelectSound.Play();
                    state = GameState.Help;
                }
            }

            // The level must still exist here, because DrawEnding reads its player's loot; a click
            // disposes it and returns to the menu.
            if (state == GameState.EndingScreen)
            {
                if (InputManager.IsMouseButtonTriggered("Left"))
                {
                    level.Dispose();
                    level = null;
                    state = GameState.Menu;
                }

                if (InputManager.IsKeyTriggered(Keys.Escape)) Exit();

                IsMouseVisible = true;
            }

            if (state == GameState.Help)
            {
                if (InputManager.IsKeyTriggered(Keys.Escape)) Exit();
                if (InputManager.IsMouseButtonTriggered("Left"))
                {
                    SelectSound.Play();
                    state = GameState.Menu;
                }
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // The Playing case needs a non-null level, which the Menu and restart paths provide
            // before the state is drawn.
            switch (state)
            {
                case GameState.Menu:
                    DrawMenu();
                    break;
                case GameState.Help:
                    DrawHelp();
                    break;
                case GameState.Playing:
                    level.Draw(spriteBatch, Font, elapsed);
                    break;
                case GameState.EndingScreen:
                    DrawEnding();
                    break;
            }

            base.Draw(gameTime);
        }

        private void DrawEnding()
        {
            spriteBatch.Begin();

            // Stays empty if ending matches no case.
            string output = "";
            string output2 = "Click to return to the menu.";

            switch (ending)
            {
                case Ending.Good:
                    spriteBatch.Draw(GoodEnding, new Vector2(0, 0), Color.White);
                    output = "You finished with " + level.Player.Loot + " coins, you're awesome.\n";
                    break;
                case Ending.Crap:
                    spriteBatch.Draw(CrapEnding, new Vector2(0, 0), Color.White);
                    output = "You finished with " + level.Player.Loot + " coins. At least you got away, I guess.\n";
                    break;
                case Ending.Loss:
                    spriteBatch.Draw(LossEnding, new Vector2(0, 0), Color.White);
                    output = "You've lost all the loot!\n";
                    break;
            }

            spriteBatch.Draw(BlackBar2, new Vector2(0, 560), Color.White);
         
            // Half the measured size is used as the origin, so the text is centred on x = 400; the
            // 0.5 scale applies about that origin, so it stays centred.
            Vector2 FontOrigin = Font.MeasureString(output) / 2;
            spriteBatch.DrawString(Font, output, new Vector2(400, 578),
                                        Color.White, 0, FontOrigin, .5f, SpriteEffects.None, 0);

            Vector2 FontOrigin2 = Font.MeasureString(output2) / 2;
            spriteBatch.DrawString(Font, output2, new Vector2(400, 588),
                                        Color.White, 0, FontOrigin2, .5f, SpriteEffects.None, 0);
            spriteBatch.End();
        }

        private void DrawMenu()
        {
            spriteBatch.Begin();

            // The menu image is drawn 20 pixels up, and a black bar at y = 580 sits under the
            // prompt text.
            spriteBatch.Draw(MenuTexture, new Vector2(0, -20), Color.White);

            spriteBatch.Draw(BlackBar, new Vector2(0, 580), Color.White);

            string output = "Press F1 for Info/Help or click to start!";
            Vector2 FontOrigin = Font.MeasureString(output) / 2;
            spriteBatch.DrawString(Font, output, new Vector2(400, 590),
                                        Color.White, 0, FontOrigin, .5f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws full-size headings and half-size body text at fixed positions, using line breaks
        /// in the strings instead of measuring them.
        /// </summary>
        private void DrawHelp()
        {
            spriteBatch.Begin();

            string help = "Help:";
            string controls = "Controls:";

            string story = "You are a dungeon raider and have decided to take on the task of capturing\nLudamdere's treasure. The aim of the game is to escape the dragon's cave with as\nmuch loot as possible. Getting hit or crashing into obstacles or bats will cause\nyou to drop your loot. Use your boomerang sword to better help you get away with\nthe treasure.";
            string info =   "- Mouse Left: Throw sword.\n- W: Jump.\n- A and D: Move left and right.\n\n- Esc: Brings up the pause menu and unlocks the mouse from the window.\n\nThis is a game made in 48 hours for LudumDare by GalnoRex!\nIf you've played through Cave Runner please do rate and or leave a comment!";

            spriteBatch.DrawString(Font, help, new Vector2(0, 0), Color.White);
            spriteBatch.DrawString(Font, controls, new Vector2(0, 140), Color.White);

            string output = "Click to return to the menu.";
            spriteBatch.DrawString(Font, output, new Vector2(125, 500), Color.White);

            spriteBatch.DrawString(Font, story, new Vector2(0, 50), Color.White, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0);
            spriteBatch.DrawString(Font, info, new Vector2(0, 190), Color.White, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
