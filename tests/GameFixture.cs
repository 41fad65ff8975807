using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LudumDareGame21.Tests
{
    /// <summary>
    /// One real Game1 for all tests, brought up with RunOneFrame and driven on a thread of its own,
    /// since MonoGame runs its graphics calls on the thread that created the device.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        static readonly GameTime Time = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        public Game1 Game;

        public GameFixture()
        {
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.Start();
            Run(() =>
            {
                Game = new Game1();
                Game.RunOneFrame();
            });
        }

        /// <summary>
        /// Runs a test's body on the game's thread and rethrows what it throws.
        /// </summary>
        public void Run(Action body)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Holds these keys down and releases all others, in the list that SDL's key events fill
        /// and Keyboard.GetState reads.
        /// </summary>
        public void Keys(params Keys[] keys)
        {
            List<Keys> held = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            held.Clear();
            held.AddRange(keys);
        }

        /// <summary>
        /// Presses or releases the left button on the X display, and waits until SDL has seen it.
        /// </summary>
        public void Mouse(bool down)
        {
            Process.Start("xdotool", down ? "mousedown 1" : "mouseup 1").WaitForExit();
            ButtonState wanted = down ? ButtonState.Pressed : ButtonState.Released;
            for (int i = 0; i < 200 && Microsoft.Xna.Framework.Input.Mouse.GetState().LeftButton != wanted; i++)
            {
                Thread.Sleep(5);
                PumpEvents();
            }
        }

        /// <summary>
        /// Takes in the window's SDL events as the game loop does before each Tick.
        /// </summary>
        public void PumpEvents()
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
        }

        /// <summary>
        /// One frame of the game loop: events, Game1's Update, then its Draw.
        /// </summary>
        public void Frame()
        {
            PumpEvents();
            typeof(Game1).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, new object[] { Time });
            typeof(Game1).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, new object[] { Time });
        }

        public void Click()
        {
            Mouse(true);
            Frame();
            Mouse(false);
            Frame();
        }

        /// <summary>
        /// From the menu, as a player would start it: the level that Game1 then holds.
        /// </summary>
        public Level StartLevel()
        {
            Game1.state = GameState.Menu;
            Keys();
            Mouse(false);
            Frame();
            Click();
            return CurrentLevel;
        }

        public Level CurrentLevel
        {
            get { return (Level)typeof(Game1).GetField("level", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        /// <summary>
        /// A level built from the game's services as Game1 builds it.
        /// </summary>
        public Level NewLevel()
        {
            Keys();
            Mouse(false);
            PumpEvents();
            InputManager.Update();
            return new Level(Game.Services, 0);
        }

        /// <summary>
        /// One update of a level as Game1 gives it: input read first, elapsed taken from the game time,
        /// the window active.
        /// </summary>
        public void Step(Level level, int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                PumpEvents();
                InputManager.Update();
                level.Update(Time, (float)Time.ElapsedGameTime.TotalSeconds, true);
            }
        }

        /// <summary>
        /// True when Exit was called: the next Tick raises Exiting, which is cancelled so that the
        /// one game lives on for the other tests.
        /// </summary>
        public bool Exited()
        {
            bool exited = false;
            EventHandler<ExitingEventArgs> handler = (sender, e) => { exited = true; e.Cancel = true; };
            Game.Exiting += handler;
            Game.Tick();
            Game.Exiting -= handler;
            return exited;
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
