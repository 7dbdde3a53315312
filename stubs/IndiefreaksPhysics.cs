// Stand-in for the Indiefreaks game framework's physics (Indiefreaks.Xna.Physics, .Entities): the
// BEPUphysics space stepped on game time, and the collision moves that tie scene objects to it.
using Microsoft.Xna.Framework;
using BEPUphysics;
using BEPUphysics.Entities.Prefabs;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Physics
{
    public class BEPUPhysicsManager : IManager
    {
        public BEPUPhysicsManager(SunBurnRoot sunBurn)
        {
        }

        public Space Space { get; } = new Space();

        public void Update(GameTime gameTime)
        {
            Space.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }
    }

    /// <summary>
    /// Debug drawing of the physics: a plain manager that draws nothing.
    /// </summary>
    public class BEPUPhysicsRenderer : IManager
    {
        public BEPUPhysicsRenderer(SunBurnRoot sunBurn)
        {
        }

        public void Update(GameTime gameTime)
        {
        }
    }
}

namespace Indiefreaks.Xna.Physics.Entities
{
    /// <summary>
    /// A box entity with the object's mass, where the object is.
    /// </summary>
    public class BoxCollisionMove : CollisionMove
    {
        public BoxCollisionMove(SceneObject sceneObject) : base(new Box(sceneObject.World.Translation, sceneObject.Mass))
        {
        }
    }

    /// <summary>
    /// A sphere entity with the object's mass, where the object is.
    /// </summary>
    public class SphereCollisionMove : CollisionMove
    {
        public SphereCollisionMove(SceneObject sceneObject) : base(new Sphere(sceneObject.World.Translation, sceneObject.Mass))
        {
        }
    }
}
