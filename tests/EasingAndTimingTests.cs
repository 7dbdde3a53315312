/*
 * Checks the easing maths and the timed tasks run on game time: quadratic easing values, a
 * one-shot timer and an interpolator, each driven through Tick.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace TheTraverse.Tests
{
    public class EasingAndTimingTests
    {
        [Fact]
        public void QuadraticEasesInOutAndInOutOverARangeAndClampsAtBothEnds()
        {
            // The expected values are those of a quadratic from 10 to 30 over a time of 10: at
            // halfway, In gives 10 + 20 × 0.5² = 15 and Out gives 30 − 20 × 0.5² = 25.
            Assert.Equal(15f, EasingHelper.Quadratic(5f, 10f, 30f, 10f, EasingHelper.EaseType.In), 4);
            Assert.Equal(25f, EasingHelper.Quadratic(5f, 10f, 30f, 10f, EasingHelper.EaseType.Out), 4);
            // InOut eases in over the first half, so 2.5 gives 10 + 10 × 0.5² = 12.5, and 7.5
            // mirrors it at 30 − 2.5.
            Assert.Equal(12.5f, EasingHelper.Quadratic(2.5f, 10f, 30f, 10f, EasingHelper.EaseType.InOut), 4);
            Assert.Equal(27.5f, EasingHelper.Quadratic(7.5f, 10f, 30f, 10f, EasingHelper.EaseType.InOut), 4);
            Assert.Equal(10f, EasingHelper.Quadratic(-1f, 10f, 30f, 10f, EasingHelper.EaseType.Out));
            Assert.Equal(30f, EasingHelper.Quadratic(12f, 10f, 30f, 10f, EasingHelper.EaseType.In));
        }

        /// <summary>
        /// Total game time is left at zero, so the tasks are given time only as elapsed seconds.
        /// </summary>
        private static void Tick(float seconds)
        {
            TimedTask.UpdateAll(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        [Fact]
        public void AOneShotTimerFiresOnceAfterItsTime()
        {
            int fired = 0;
            Timer.Create(0.5f, false, timer => fired++);

            Tick(0.25f);
            Assert.Equal(0, fired);
            // The second tick brings the total to 0.5 s, and the two after it check that the timer
            // does not fire again.
            Tick(0.25f);
            Tick(0.5f);
            Tick(0.5f);

            Assert.Equal(1, fired);
        }

        [Fact]
        public void AnInterpolatorStepsOnEveryTickEndsExactlyOnItsTargetAndCompletesOnce()
        {
            var values = new List<float>();
            int completed = 0;
            // From 425 to 50 over 2 s the change is −375; each 0.3 s tick adds 0.15 to the
            // progress, whose square scales the change: 0.15² = 0.0225, up to 0.9² = 0.81.
            Interpolator.Create(425f, 50f, 2f, InterpolatorScales.Quadratic, step => values.Add(step.Value), done => completed++);

            for (int i = 0; i < 8; i++)
                Tick(0.3f);

            // There are seven values for eight ticks: the seventh tick passes 2 s and lands
            // exactly on 50, and the eighth reports nothing.
            Assert.Equal(new[] { 425f - 375f * 0.0225f, 425f - 375f * 0.09f, 425f - 375f * 0.2025f, 425f - 375f * 0.36f, 425f - 375f * 0.5625f, 425f - 375f * 0.81f, 50f }, values, new Close());
            Assert.Equal(1, completed);
        }

        private class Close : IEqualityComparer<float>
        {
            /// <summary>
            /// Every value hashes alike, so equality rests on the 0.01 tolerance alone.
            /// </summary>
            public bool Equals(float x, float y) => Math.Abs(x - y) < 0.01f;
            public int GetHashCode(float value) => 0;
        }
    }
}
