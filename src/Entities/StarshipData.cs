/*
 * Holds the tunable values for one ship type. Starship reads the model, mass, thrust, yaw and drag
 * from it and applies them to physics on each update.
 */
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Rendering;

namespace TheTraverse.Entities
{
    class StarshipData
    {
        // base attributes relating to the in game data
        StringBuilder shipName;
        Model model;
        List<Hardpoint> hardPoints;

        // some base properties for the ship
        float mass;
        float baseMaxThrust;
        float baseMaxYaw;
        float baseDrag;

        public StringBuilder name { get => shipName; set => shipName = value; }

        /// <summary>
        /// Bones whose names start with "Engine" become anchors for engine trails.
        /// </summary>
        public Model renderModel { get => model; set => model = value; }

        public List<Hardpoint> HardPoints { get => hardPoints; set => hardPoints = value; }

        public float Mass { get => mass; set => mass = value; }
        public float MaxThrust { get => baseMaxThrust; set => baseMaxThrust = value; }
        public float MaxYaw { get => baseMaxYaw; set => baseMaxYaw = value; }
        /// <summary>
        /// Multiplied by the current velocity and applied as an opposing impulse on each update.
        /// </summary>
        public float BaseDrag { get => baseDrag; set => baseDrag = value; }
    }
}
