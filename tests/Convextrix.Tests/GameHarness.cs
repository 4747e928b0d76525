using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Convextrix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Convextrix.Tests
{
    /// <summary>
    /// Runs the real GameRoot in its window, a frame at a time of fixed length, and presses keys
    /// through MonoGame's own keyboard state, as SDL's key events would.
    /// </summary>
    public class GameHarness : GameRoot
    {
        //The list of held keys that SDL's key events fill, set up with the game's window
        static List<Keys> keys
        {
            // This is Keyboard's first non-public static List<Keys>. Being static, it is cleared
            // in the constructor and Dispose so held keys don't carry over.
            get
            {
                return (List<Keys>)typeof(Keyboard).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                    .First(f => f.FieldType == typeof(List<Keys>)).GetValue(null);
            }
        }

        public static readonly string SaveFile;
        TimeSpan total = TimeSpan.Zero;

        static GameHarness()
        {
            string home = Path.Combine(Path.GetTempPath(), "convextrix-tests-" + Environment.ProcessId);
            // This is set before any game is built, so save data goes to a per-process temp
            // directory; SaveFile is the save path under it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            SaveFile = Path.Combine(home, "SavedGames", "ConvexData", "One", "Convex.sav");
        }

        public GameHarness(bool keepSave = false)
        {
            PLAYER_ASSIGNED = false;
            canSaveLoad = true;
            Guide.SimulateTrialMode = true;
            keys.Clear();
            // keepSave lets a new harness load what an earlier one saved.
            if (!keepSave && File.Exists(SaveFile))
                File.Delete(SaveFile);
            RunOneFrame();
        }

        public bool ExitAsked
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
        }

        public void Step(float seconds = 1 / 60f)
        {
            // Update and Draw are called directly with a fixed step, so game time does not depend
            // on the real clock.
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            total += elapsed;
            GameTime gameTime = new GameTime(total, elapsed);
            Update(gameTime);
            Draw(gameTime);
        }

        public void Steps(int count, float seconds = 1 / 60f)
        {
            for (int i = 0; i < count; i++)
                Step(seconds);
        }

        /// <summary>Each key is held for one frame, then let go for one.</summary>
        public void Press(params Keys[] pressed)
        {
            foreach (Keys key in pressed)
            {
                // Each key is held through one Update and released for one, so each press is seen
                // anew; Press(A, B) takes four frames.
                keys.Add(key);
                Step();
                keys.Remove(key);
                Step();
            }
        }

        public void Hold(Keys key, int frames)
        {
            keys.Add(key);
            Steps(frames);
            keys.Remove(key);
            Step();
        }

        /// <summary>Draws into a small target on the game's device and reads it back.</summary>
        public Color[] Render(Action<SpriteBatch> draw)
        {
            RenderTarget2D target = new RenderTarget2D(GraphicsDevice, 32, 32);
            GraphicsDevice.SetRenderTarget(target);
            GraphicsDevice.Clear(Color.Black);
            draw((SpriteBatch)Services.GetService(typeof(SpriteBatch)));
            // Drawing returns to the back buffer before the 32 by 32 pixels are read, row by row.
            GraphicsDevice.SetRenderTarget(null);
            Color[] pixels = new Color[32 * 32];
            target.GetData(pixels);
            return pixels;
        }

        public T Find<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Claims the game, turns the carousel to the zone and starts it.</summary>
        public ConvexGame StartZone(int level)
        {
            if (level > 0)
                Guide.SimulateTrialMode = false;
            Press(Keys.Enter);
            for (int i = 0; i < level; i++)
                Press(Keys.Right);
            Press(Keys.A);
            return Find<ConvexGame>();
        }

        /// <summary>Reads a field that the game keeps to itself.</summary>
        public static T Private<T>(object obj, string name)
        {
            // Private fields of base classes are not found; an unknown name throws
            // NullReferenceException.
            return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(obj);
        }

        protected override void Dispose(bool disposing)
        {
            keys.Clear();
            base.Dispose(disposing);
        }
    }
}
