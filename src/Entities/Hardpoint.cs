/*
 * Describes a hardpoint by an offset vector, an integer id and a private kind: engine, weapon or
 * effect.
 */
namespace TheTraverse.Entities
{
	using Microsoft.Xna.Framework;

	internal class Hardpoint
	{
		private Vector3 offset { get; set; }

		private int id { get; set; }

		private HardpointType type { get; set; }

		private enum HardpointType
		{
			Engine,
			Weapon,
			Effect
		}
	}
}
