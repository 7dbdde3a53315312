/*
 * Computes quadratic easing between two values over a duration. Outside the time range it returns
 * the start or end value, and for an unrecognised ease type it falls back to linear interpolation.
 */
namespace TheTraverse
{
	using Microsoft.Xna.Framework;

	internal class EasingHelper
	{
		public enum EaseType
		{
			In,
			Out,
			InOut
		}

		public static float Quadratic(float time, float initialValue, float finalValue, float duration, EaseType type)
		{
			// if it's over
			if (time >= duration)
				return finalValue;

			if (time <= 0f)
				return initialValue;

			// From here finalValue holds the change, end minus start; each formula scales it and
			// adds initialValue back, e.g. In with 0 to 10 over 2 at time 1 gives 10 * 0.25 = 2.5.
			finalValue -= initialValue;

			switch (type)
			{
				case EaseType.In:
					{
						return finalValue * ((time /= duration) * time) + initialValue;
					}
				case EaseType.Out:
					{
						return -finalValue * (time /= duration) * (time - 2) + initialValue;
					}
				case EaseType.InOut:
					{
						// Time is measured in half-durations, so below 1 the first half
						// accelerates and the rest decelerates.
						if ((time = time / (duration / 2)) < 1)
							return (finalValue / 2) * time * time + initialValue;

						return -finalValue / 2 * (((time -= 1) * (time - 2)) - 1) + initialValue;
					}
			}
			return MathHelper.Lerp(initialValue, finalValue, time / duration);
		}
	}
}
