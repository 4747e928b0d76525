/*
 * Unit tests for the GarsaNor helpers: object parenting, physics steps, timers, tweens and easing,
 * animation sets, random ranges, the camera, the sprite batch wrapper, input edges and math. Tests
 * that need a graphics device, a texture or Game.Components build a GameHarness and dispose it.
 * The others pass null for the game and call Update or the helper directly. Drawing tests read
 * pixels from the harness's 32 by 32 target, where pixel (x, y) sits at index y * 32 + x. The
 * harness assembly turns off test parallelization, so only one game window is open at a time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarsaNor;
using Xunit;

namespace Convextrix.Tests
{
    public class GarsaNorTests
    {
        /// <summary>
        /// Total time stays zero, so only the elapsed part carries the step length each test passes
        /// in.
        /// </summary>
        static GameTime Seconds(float seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Child world values combine with the parent's: position (10,20)+(5,6) gives (15,26) with
        /// no rotation or scale applied to the offset, rotation 0.5+0.25 gives 0.75, and scale
        /// 2×1.5 gives 3.
        /// </summary>
        [Fact]
        public void ObjectTakesItsParentsWorldAndDrawsItsFrame()
        {
            using (GameHarness game = new GameHarness())
            {
                MEObj2D parent = new MEObj2D(game) { LocalPosition = new Vector2(10, 20), LocalRotation = 0.5f, LocalScale = new Vector2(2) };
                MEObj2D child = new MEObj2D(game) { LocalPosition = new Vector2(5, 6), LocalRotation = 0.25f, LocalScale = new Vector2(1.5f) };
                child.Parent = parent;
                // Setting Parent moves the child to one past the parent's UpdateOrder, so in a
                // running game the parent updates first; here the two Update calls keep that same
                // order by hand.
                Assert.Equal(parent.UpdateOrder + 1, child.UpdateOrder);
                parent.Update(Seconds(0));
                child.Update(Seconds(0));
                Assert.Equal(new Vector2(15, 26), child.WorldPosition);
                Assert.Equal(0.75f, child.WorldRotation);
                Assert.Equal(new Vector2(3), child.WorldScale);

                // A 1×1 frame scaled by 4 at (10,12) covers a small red square: pixel (11,13)
                // falls inside it and (15,13) past its right edge.
                MEObj2D dot = new MEObj2D(game) { LocalPosition = new Vector2(10, 12), LocalScale = new Vector2(4), Color = Color.Red };
                dot.AnimationSet.AddSet("dot");
                dot.AnimationSet.AddFrame("dot", new MEAnimFrame2D(game.PixelTexure, new Rectangle(0, 0, 1, 1)));
                dot.CurrentAnimation = "dot";
                dot.Update(Seconds(0));
                Color[] pixels = game.Render(sb => { sb.Begin(); dot.Draw(Seconds(0)); sb.End(); });
                Assert.Equal(Color.Red, pixels[13 * 32 + 11]);
                Assert.Equal(Color.Black, pixels[13 * 32 + 15]);
            }
        }

        [Fact]
        public void PhysicsObjectMovesSlowsAndFalls()
        {
            // Elapsed time is zero and the ball still moves, so each UpdatePhysics call is one
            // fixed step. Speed (3,4) has length 5, and friction 1 cuts that length by one after
            // each move. X then gains 3, 2.4, 1.8, 1.2, 0.6 and finally 0, which totals 9. The
            // length stops at zero.
            MEObjPhy2D ball = new MEObjPhy2D(null) { Speed = new Vector2(3, 4), Friction = 1 };
            ball.UpdatePhysics(Seconds(0));
            Assert.Equal(new Vector2(3, 4), ball.LocalPosition);
            Assert.Equal(4, ball.TotalSpeed, 3);
            for (int i = 0; i < 6; i++)
                ball.UpdatePhysics(Seconds(0));
            Assert.Equal(0, ball.TotalSpeed);
            Assert.Equal(3 * 3, ball.LocalX, 3);

            // The stone moves before gravity is added each step: Y gains 0, then 2, then 4, giving
            // 6 after three calls.
            MEObjPhy2D stone = new MEObjPhy2D(null) { Gravity = 2 };
            stone.UpdatePhysics(Seconds(0));
            stone.UpdatePhysics(Seconds(0));
            stone.UpdatePhysics(Seconds(0));
            Assert.Equal(0, stone.LocalX, 3);
            Assert.Equal(2 + 4, stone.LocalY, 3);
        }

        [Fact]
        public void TimerLoopsEndsPausesResumesResetsAndFinishes()
        {
            // With a 1 s period and a count of 2, the timer loops at 1 s and 2 s and ends at 3 s.
            // An Update before Start does not advance it.
            METimer timer = new METimer(1f, 2, null);
            int loops = 0, ends = 0;
            timer.LoopEvent += delegate(object sender) { loops++; };
            timer.EndEvent += delegate(object sender) { ends++; };
            timer.Update(Seconds(0.5f));
            Assert.Equal(0f, timer.currentTime);
            timer.Start();
            for (int i = 0; i < 5; i++)
                timer.Update(Seconds(0.5f));
            Assert.Equal(2, loops);
            Assert.Equal(0, ends);
            // After 2.5 s the timer is halfway through its third period, so Percent is 0.5.
            Assert.Equal(0.5f, timer.Percent);
            timer.Update(Seconds(0.5f));
            Assert.Equal(1, ends);
            Assert.False(timer.IsRunning);

            // Reset(true) starts the timer again, since the next update adds 0.25 s. A paused
            // timer keeps its time through updates.
            timer.Reset(true);
            timer.Update(Seconds(0.25f));
            timer.Pause();
            timer.Update(Seconds(0.5f));
            Assert.Equal(0.25f, timer.currentTime);
            timer.Resume();
            // Finish(true) makes the next update raise the end event and not the loop event.
            timer.Finish(true);
            timer.Update(Seconds(0.01f));
            Assert.Equal(2, ends);
            Assert.Equal(2, loops);
        }

        [Fact]
        public void TweensEaseTheirObjectAndGoWhenDone()
        {
            using (GameHarness game = new GameHarness())
            {
                MEObj2D obj = new MEObj2D(game) { LocalY = 7 };
                bool[] automate = new bool[] { true, true };
                METween[] tweens =
                {
                    new METweenPos2D(obj, METweenEaseType.EaseIn, METweenCoorType.X, Vector2.Zero, new Vector2(100, 50), 1f, 0, automate, game),
                    new METweenScale2D(obj, METweenEaseType.EaseOut, METweenCoorType.XY, Vector2.One, new Vector2(3, 5), 1f, 0, automate, game),
                    new METweenRot2D(obj, METweenEaseType.Regular, 0, 2, 1f, 0, automate, game),
                    new METweenColor(obj, METweenEaseType.EaseInOut, METweenColorChannel.R, Color.Black, Color.White, 1f, 0, automate, game)
                };
                METween idle = new METweenRot2D(obj, METweenEaseType.Regular, 5, 6, 1f, 0, new bool[] { false, false }, game);
                foreach (METween tween in tweens)
                    game.Components.Add(tween);
                game.Components.Add(idle);

                //An update sets the value and takes its time twice: the first shows a quarter
                foreach (METween tween in tweens)
                    tween.Update(Seconds(0.25f));
                // The tweens last 1 s, and a 0.25 s update shows t = 0.25. EaseIn gives
                // 100(1−cos(π/8)) on X only, so Y keeps its 7. EaseOut gives 1+2 sin(π/8) and 1+4
                // sin(π/8) for the scale. Regular gives a rotation of 2×0.25. EaseInOut gives red
                // 255(1−cos(π/4))/2 ≈ 37, and green stays 255.
                Assert.Equal(100 * (1 - Math.Cos(Math.PI / 8)), obj.LocalX, 3);
                Assert.Equal(7, obj.LocalY);
                Assert.Equal(1 + 2 * Math.Sin(Math.PI / 8), obj.LocalScaleX, 3);
                Assert.Equal(1 + 4 * Math.Sin(Math.PI / 8), obj.LocalScaleY, 3);
                Assert.Equal(0.5, obj.LocalRotation, 3);
                Assert.Equal(37, obj.ColorRed);
                Assert.Equal(255, obj.ColorGreen);

                // The second 0.25 s update takes the tweens to their end values. They were given
                // the all-true automate array, so they leave Game.Components.
                foreach (METween tween in tweens)
                    tween.Update(Seconds(0.25f));
                Assert.Equal(new Vector2(100, 7), obj.LocalPosition);
                Assert.Equal(new Vector2(3, 5), obj.LocalScale);
                Assert.Equal(255, obj.ColorRed);
                Assert.All(tweens, tween => Assert.DoesNotContain(tween, game.Components));

                // The idle tween was given a both-false array: a 2 s update leaves its time at
                // zero and it stays in Components.
                idle.Update(Seconds(2));
                Assert.Equal(0, idle.currentTime);
                Assert.Contains(idle, game.Components);
            }
        }

        [Fact]
        public void TrajectoryArcsThroughItsHeight()
        {
            MEObj2D obj = new MEObj2D(null);
            // It goes from (0,100) to (100,100) with 40 as the height argument. At half of its 1 s
            // duration, X is halfway at 50 and Y stands at 40.
            METweenTraj2D arc = new METweenTraj2D(obj, METweenEaseType.Regular, new Vector2(0, 100), new Vector2(100, 100),
                1f, 0, 40, new bool[] { true, false }, true, true, null);
            arc.Update(Seconds(0.5f));
            Assert.Equal(new Vector2(50, 40), obj.LocalPosition);
        }

        [Fact]
        public void LibraryLerpsWithEasing()
        {
            // EaseOut at 0.5 gives 255·sin(π/4) ≈ 180 per channel. EaseInOut at 0.5 lands exactly
            // halfway. Parabolic at the midpoint reaches the end value.
            Assert.Equal(new Color(180, 180, 180), METweenLibrary.LerpColor(Color.Black, Color.White, 0.5f, METweenEaseType.EaseOut));
            Assert.Equal(new Vector2(5, 10), METweenLibrary.LerpVector2(Vector2.Zero, new Vector2(10, 20), 0.5f, METweenEaseType.EaseInOut));
            Assert.Equal(Vector3.One, METweenLibrary.LerpVector3(Vector3.Zero, Vector3.One, 0.5f, METweenEaseType.Parabolic));
            Assert.Equal(0.5f, METween.ConvertPercentage(METweenEaseType.AbsParabolic, 0.25f));
        }

        [Fact]
        public void AnimationSetsAreNamedApartAndPlayTheirFrames()
        {
            using (GameHarness game = new GameHarness())
            {
                MEAnimSet2D set = new MEAnimSet2D();
                // Adding a name that is already taken returns a new name with the suffix "_01".
                // Adding a frame to a set that does not exist returns false.
                Assert.Equal("walk", set.AddSet("walk"));
                Assert.Equal("walk_01", set.AddSet("walk"));
                Assert.False(set.AddFrame("run", new MEAnimFrame2D(game.PixelTexure, new Rectangle())));
                for (int i = 0; i < 3; i++)
                    set.AddFrame("walk", new MEAnimFrame2D(game.PixelTexure, new Rectangle(i, 0, 1, 1), 0.1f));
                set.CurrentAnimation = "walk";
                int loops = 0, ends = 0;
                set.AnimationLoopEvent = delegate(object sender) { loops++; };

                // Each frame lasts 0.1 s, so 0.15 s lands in frame 1.
                set.Update(Seconds(0.15f));
                Assert.Equal(1, set.CurrentFrameIndex);
                Assert.Equal(new Rectangle(1, 0, 1, 1), set.CurrentDrawRectangle);
                // At playSpeed 2 the two 0.06 s updates count as 0.24 s. That takes play past the
                // 0.3 s end of the three frames, so it wraps to frame 0 and fires one loop event.
                set.playSpeed = 2;
                set.Update(Seconds(0.06f));
                set.Update(Seconds(0.06f));
                Assert.Equal(0, set.CurrentFrameIndex);
                Assert.Equal(1, loops);

                set.AnimationEndEvent = delegate(object sender) { ends++; };
                // Played backwards from frame 0, play passes the start and lands on frame 2. That
                // raises the end event and leaves the loop count alone.
                set.playSpeed = -1;
                set.Update(Seconds(0.15f));
                Assert.Equal(2, set.CurrentFrameIndex);
                Assert.Equal(1, ends);
                Assert.Equal(1, loops);

                // An animation name with no set gives a null texture rather than an exception.
                set.CurrentAnimation = "none";
                Assert.Null(set.CurrentTexture);
            }
        }

        [Fact]
        public void RandomStaysInItsRanges()
        {
            // The seed is fixed, so the 200 draws repeat on every run.
            MERandom random = new MERandom(7);
            HashSet<int> ints = new HashSet<int>();
            for (int i = 0; i < 200; i++)
            {
                ints.Add(random.RandInt(3, 1));
                Assert.InRange(random.RandFloat(2, -2), -2, 2);
                Vector2 v = random.RandVec2(new Vector2(0, 10), new Vector2(1, 20));
                Assert.InRange(v.X, 0, 1);
                Assert.InRange(v.Y, 10, 20);
            }
            // RandInt(3, 1) returns each of 1, 2 and 3, so both bounds are reachable even though
            // the larger is passed first.
            Assert.Equal(new HashSet<int> { 1, 2, 3 }, ints);
            // A one-sided die always succeeds. Assert.Throws matches the exact type, so Choose on
            // an empty list throws System.Exception itself.
            Assert.True(random.RollDie(1));
            Assert.Equal("only", random.Choose(new List<object> { "only" }));
            Assert.Throws<Exception>(() => random.Choose(new List<object>()));
        }

        [Fact]
        public void CameraShowsItsFocalPointAtItsScreenPoint()
        {
            using (GameHarness game = new GameHarness())
            {
                // The focal point (10,0) is drawn at the screen point (100,50) for both rotation
                // π/2 and scale 2. Rotating (10,0) by a quarter turn gives a RotatedFocalPoint Y
                // of 10.
                MECamera2D camera = new MECamera2D(new Vector2(100, 50), new Vector2(10, 0), MathHelper.PiOver2, Vector2.One);
                Vector2 shown = Vector2.Transform(new Vector2(10, 0), camera.DrawMatrix);
                Assert.Equal(100, shown.X, 3);
                Assert.Equal(50, shown.Y, 3);
                Assert.Equal(10, camera.RotatedFocalPoint.Y, 3);
                camera.Scale = new Vector2(2);
                shown = Vector2.Transform(new Vector2(10, 0), camera.DrawMatrix);
                Assert.Equal(100, shown.X, 3);
                Assert.Equal(50, shown.Y, 3);
                // At scale 2, a unit step in world space spans 2 pixels on screen.
                Assert.Equal(2, (Vector2.Transform(Vector2.UnitX, camera.DrawMatrix) - Vector2.Transform(Vector2.Zero, camera.DrawMatrix)).Length(), 3);
                // Setting DrawMatrix also updates Rotation, which is read back from the matrix.
                camera.DrawMatrix = Matrix.CreateRotationZ(MathHelper.PiOver2);
                Assert.Equal(MathHelper.PiOver2, camera.Rotation, 3);

                camera.Scale = Vector2.One;
                camera.Rotation = 0;
                camera.ScreenPoint = new Vector2(16, 16);
                camera.FocalPoint = new Vector2(100, 100);
                // With focal point (100,100) at screen point (16,16), the 2×2 quad at world
                // (100,100) covers pixel (16,16), and (20,20) stays black.
                Color[] pixels = game.Render(sb =>
                {
                    camera.BeginCamera(ref sb);
                    sb.Draw(game.PixelTexure, new Rectangle(100, 100, 2, 2), Color.Lime);
                    camera.EndCamera(ref sb);
                });
                Assert.Equal(Color.Lime, pixels[16 * 32 + 16]);
                Assert.Equal(Color.Black, pixels[20 * 32 + 20]);
            }
        }

        [Fact]
        public void SpriteBatchStartsAndStopsOnlyOnce()
        {
            using (GameHarness game = new GameHarness())
            {
                // MonoGame's SpriteBatch throws if Begin or End is called twice in a row. Here
                // each double call must pass, and Active follows the first Start and the first
                // Stop.
                MESpriteBatch batch = new MESpriteBatch(game.GraphicsDevice);
                batch.Start();
                batch.Start(SpriteBlendMode.Additive);
                Assert.True(batch.Active);
                batch.Stop();
                batch.Stop();
                Assert.False(batch.Active);
                // This call uses the matrix overload from the XNA 3.1 Begin shims.
                batch.Start(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, Matrix.Identity);
                batch.Stop();
            }
        }

        [Fact]
        public void InputTellsPressesAndReleasesFromItsTwoStates()
        {
            // A press means down in the current state and up in the previous one, and a release is
            // the reverse. The test sets both state fields directly, with no Update and no game.
            MEInput keys = new MEInput(null, MEInputType.Keyboard);
            keys.curKeyboardState = new KeyboardState(Keys.Space);
            Assert.True(keys.CheckKeyPress(Keys.Space));
            Assert.True(keys.IsKeyDown(Keys.Space));
            Assert.False(keys.CheckKeyRelease(Keys.Space));
            keys.preKeyboardState = keys.curKeyboardState;
            Assert.False(keys.CheckKeyPress(Keys.Space));
            keys.curKeyboardState = new KeyboardState();
            Assert.True(keys.CheckKeyRelease(Keys.Space));
            // Input made for the keyboard answers false to gamepad checks, and gamepad input
            // answers false to key checks.
            Assert.False(keys.CheckGamePadPress(Buttons.A));

            MEInput pad = new MEInput(null, MEInputType.GamePad);
            pad.curGamePadState = new GamePadState(new Vector2(-0.8f, 0), Vector2.Zero, 0, 0, Buttons.A);
            Assert.True(pad.CheckGamePadPress(Buttons.A));
            Assert.True(pad.IsGamePadButtonDown(Buttons.A));
            // These are the same stick calls QuestionBox uses for left and right. A left stick X
            // of −0.8 passes the −0.5 check but not the 0.5 check.
            Assert.True(pad.CheckThumbStickPress(true, false, true, -0.5f));
            Assert.False(pad.CheckThumbStickPress(true, false, false, 0.5f));
            Assert.False(pad.IsKeyDown(Keys.Space));
            pad.preGamePadState = pad.curGamePadState;
            pad.curGamePadState = new GamePadState();
            Assert.True(pad.CheckGamePadRelease(Buttons.A));
            Assert.False(pad.CheckThumbStickDown(true, false, true, -0.5f));
        }

        [Fact]
        public void MathLoopsAndMeasures()
        {
            // Integer Loop wraps within an inclusive range: −1 becomes 9 and 10 becomes 0.
            // QuestionBox uses Loop(choice ± 1, 0, 1) to flip between its two choices.
            Assert.Equal(9, MEMath.Loop(-1, 0, 9));
            Assert.Equal(0, MEMath.Loop(10, 0, 9));
            Assert.Equal(5, MEMath.Loop(5, 0, 9));
            // A float below the minimum goes straight to the maximum (2) rather than wrapping by
            // the remainder.
            Assert.Equal(2f, MEMath.Loop(0.5f, 1f, 2f));
            // With false as the flag these helpers read angles in degrees: 90 at length 2 gives
            // (0,2), and Cos(180) gives −1.
            Vector2 up = MEMath.CosSinVec(90, false, 2f);
            Assert.Equal(0, up.X, 4);
            Assert.Equal(2, up.Y, 4);
            Assert.Equal(90, MEMath.GetAngle(new Vector2(0, 1), Vector2.Zero, false), 3);
            Assert.Equal(45, MEMath.GetAngle2D(Vector2.Zero, Vector2.One, false), 3);
            Assert.Equal(5, MEMath.GetDistance2D(Vector2.Zero, new Vector2(3, 4)));
            Assert.Equal(3, MEMath.Root(27, 3), 4);
            // A zeroth root returns 1.
            Assert.Equal(1, MEMath.Root(27, 0));
            Assert.Equal(0.25f, MEMath.Frac(2.25f));
            Assert.Equal(-1, MEMath.Cos(180, false), 4);
        }
    }
}
