/*
 * Plays the game into flight through GameRun and checks the ship. It covers throttling up to a
 * settled speed, turning and banking with the rudder, switching ship with key 2, leaving with
 * Escape, the control clamps, the turn-rate curve, and how an engine trail grows and is trimmed.
 */
using System;
using System.Linq;
using System.Reflection;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Rendering;
using TheTraverse.Entities;
using Xunit;

namespace TheTraverse.Tests
{
    public class FlightTests
    {
        /// <summary>
        /// What the HUD's speed reading shows.
        /// </summary>
        private static float Speed(GameRun game)
        {
            // Single expects exactly one label whose text parses as a number, and throws if there
            // are none or several.
            return float.Parse(game.Labels().Single(label => float.TryParse(label.Text, out _)).Text);
        }

        /// <summary>
        /// The ship's roll out of the horizontal, left wing down when positive.
        /// </summary>
        private static float Bank(Starship ship)
        {
            return (float)Math.Asin(-ship.World.Left.Y);
        }

        [Fact]
        public void HoldingWThrottlesUpAndTheSpeedSettlesAtMaxThrustOverDrag()
        {
            var game = GameRun.InFlight();
            Assert.Equal(0f, Speed(game));

            game.Held = new[] { Keys.W };
            // 4 s of game time is 240 frames with W held.
            game.Play(4f);

            Assert.Equal(1f, game.Ship.Throttle);
            // Drag is taken after the thrust impulse, so the reading settles just under 30.
            Assert.InRange(Speed(game), 28.4f, 30f);
            float settled = Speed(game);
            // A further second with no change to two decimals shows that the speed has settled.
            game.Play(1f);
            Assert.Equal(settled, Speed(game), 2);
            // Forward in XNA is −Z, so a ship flying straight ahead has its Z go negative while
            // its Y stays at 0.
            Assert.True(game.Ship.World.Translation.Z < -50f);
            Assert.Equal(0f, game.Ship.World.Translation.Y, 3);
        }

        [Fact]
        public void ARudderTurnsTheShipAndBanksItIntoTheTurnOnlyAboveATenthOfThrottle()
        {
            var game = GameRun.InFlight();
            // 0.05 is under a tenth of throttle, so the ship turns but must not bank.
            game.Ship.Throttle = 0.05f;
            game.Held = new[] { Keys.A };
            game.Play(1f);

            // Holding A swings the nose toward −X, which is left in XNA's axes.
            Assert.True(game.Ship.World.Forward.X < -0.1f);
            Assert.Equal(0f, Bank(game.Ship), 3);

            game.Held = new[] { Keys.A, Keys.W };
            game.Play(2f);
            // The servo's goal is MaxYaw * TurnSpeedMod: 45 degrees * 0.75 at full throttle.
            Assert.Equal(MathHelper.ToRadians(45f) * 0.75f, Bank(game.Ship), 2);

            game.Held = new[] { Keys.D, Keys.W };
            game.Play(2f);
            Assert.Equal(-MathHelper.ToRadians(45f) * 0.75f, Bank(game.Ship), 2);
        }

        [Fact]
        public void KeyTwoSwitchesToTheInterceptorWhoseSpeedSettlesHigher()
        {
            var game = GameRun.InFlight();

            game.Held = new[] { Keys.W, Keys.D2 };
            game.Play(8f);

            // As with the first ship, drag keeps the reading just under its limit of 80.
            Assert.InRange(Speed(game), 78.5f, 80f);
            // After the switch the ship holds a single mesh.
            Assert.Single(game.Ship.RenderableMeshes);
        }

        [Fact]
        public void EscapeEndsTheGame()
        {
            var game = GameRun.InFlight();

            // Press holds the key for one frame and releases it on the next.
            game.Press(Keys.Escape);

            Assert.True(game.ExitRequested);
        }

        [Fact]
        public void ThrottleAndRudderClampAndTheTurnRatePeaksAtThreeQuarterThrottle()
        {
            var game = GameRun.InFlight();
            Starship ship = game.Ship;

            // The setters clamp throttle to between −0.5 and 1 and rudder to between −1 and 1.
            ship.Throttle = 2f;
            Assert.Equal(1f, ship.Throttle);
            ship.Throttle = -2f;
            Assert.Equal(-0.5f, ship.Throttle);
            ship.Rudder = 3f;
            Assert.Equal(1f, ship.Rudder);
            ship.Rudder = -3f;
            Assert.Equal(-1f, ship.Rudder);

            // The pairs trace the curve: 0.5 at zero throttle, rising linearly to 1 at 0.75, then
            // falling to 0.75 at full throttle; in reverse it rises to 0.75 at −0.5.
            foreach (var (throttle, mod) in new[] { (-0.5f, 0.75f), (-0.25f, 0.625f), (0f, 0.5f), (0.375f, 0.75f), (0.75f, 1f), (0.875f, 0.875f), (1f, 0.75f) })
            {
                ship.Throttle = throttle;
                Assert.Equal(mod, ship.TurnSpeedMod, 4);
            }
        }

        [Fact]
        public void ATrailGrowsASegmentPerEmissionAndIsTrimmedByItsLifetime()
        {
            var game = GameRun.AtMainMenu();
            var emitter = new SceneObject();
            var trail = new EngineTrail(emitter, Vector3.Zero, Color.White, 1f, 1f, 32);
            // The segment count is private, so it is read by reflection.
            FieldInfo segments = typeof(EngineTrail).GetField("segments", BindingFlags.NonPublic | BindingFlags.Instance);
            var frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

            for (int i = 1; i <= 300; i++)
            {
                var time = new GameTime(frame * i, frame);
                // The emitter moves 0.5 units along −Z each frame.
                emitter.World = Matrix.CreateTranslation(0f, 0f, -0.5f * i);
                trail.Update(time);
                trail.Draw(time);
                // The first segment at once, then one per 1/32 s of drawn time: 1 + 29/60 * 32.
                if (i == 30)
                    Assert.Equal(16, (int)segments.GetValue(trail));
            }

            // 300 frames is 5 s, about 160 segments' worth of emission; a count near 30 shows that
            // the old ones are trimmed away.
            Assert.InRange((int)segments.GetValue(trail), 28, 31);
        }
    }
}
