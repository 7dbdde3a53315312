using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.Constraints.TwoEntity.Joints;
using BEPUphysics.Constraints.TwoEntity.Motors;
using BEPUphysics.Constraints.SolverGroups;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Collision;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Physics.Entities;
using TheTraverse.Gameplay;

namespace TheTraverse.Entities
{
    // holds data about a playership once it has been created
    class Starship : SceneObject
    {
        // player ship base data
        private StarshipData baseData;

        // visual effects
        private EngineTrail[ ] trails;

        // collision and physics
        private SceneObject shipRoot;
        /// <summary>
        /// rootEntity is the sphere that BEPU moves through the world; shipEntity is the model box
        /// joined to it, which only turns.
        /// </summary>
        private Entity rootEntity, shipEntity;
        private BoxCollisionMove modelShape;
        private RevoluteJoint rootJoint;

        // ships state
        private float throttle;
        public float Throttle
        {
            get
            {
                return throttle;
            }
            set
            {
                // Reverse throttle is limited to half of full forward thrust; the range is -0.5 to
                // 1.
                throttle = Math.Min(Math.Max(value, -0.5f), 1.0f);
            }
        }

        private float rudder;
        public float Rudder
        {
            get
            {
                return rudder;
            }
            set
            {
                rudder = Math.Min(Math.Max(value, -1.0f), 1.0f);
            }
        }

        private float roll;
        private float rollTarget;
        /// <summary>
        /// Bank stores only the target roll; the getter returns the target, not the current roll.
        /// </summary>
        public float Bank
        {
            get
            {
                return rollTarget;
            }
            set
            {
                rollTarget = Math.Min(Math.Max(value, -1.0f), 1.0f);
            }
        }

        // returns a multiplier based on our base top speed
        public float TurnSpeedMod
        {
            // Turn rate peaks at 1 when throttle is 0.75 and falls to 0.5 at a standstill. For
            // example, throttle 0.375 gives 0.75, throttle 1 gives 0.75, and throttle -0.5 gives
            // 0.75.
            get
            {
                if (Throttle < 0.0f)
                    return ( MathHelper.Lerp(0.5f, 0.75f, Throttle / -0.5f));
                else if (Throttle >= 0.0f && Throttle <= 0.75f)
                    return (MathHelper.Lerp(0.5f, 1.0f, Throttle / 0.75f));
                else
                    return( MathHelper.Lerp(1.0f, 0.75f, ( Throttle - 0.75f ) / 0.25f));

            }
        }

        /// <summary>
        /// The ship's mass is split in half between the visible model and the physics root sphere.
        /// </summary>
        public Starship(StarshipData data) : base(data.renderModel, "PlayerShip")
        {
            baseData = data;

            // count our engine nodes and store them
            trails = new EngineTrail[ data.renderModel.Bones.Count(bone => {return bone.Name.StartsWith( "Engine" );}) ];

            int iCounter = 0;
            
            Mass = data.Mass * 0.5f;

            // custom collision volume for the model itself, will have no effect on the actual world
            UpdateType = UpdateType.Automatic;
            CollisionMove = new BoxCollisionMove(this);
            modelShape = (BoxCollisionMove)CollisionMove;
            shipEntity = modelShape.Entity;

            // base collision volume used by BEPU to simulate physics
            shipRoot = new SceneObject();
            // The root sphere is not drawn; it exists only to carry the physics simulation.
            shipRoot.Visibility = ObjectVisibility.None;
            shipRoot.Mass = this.Mass;
            shipRoot.CollisionMove = new SphereCollisionMove(shipRoot);
            // add before we create any constraints (entity is assigned after adding it to the engine)
            Application.SunBurn.ObjectManager.Submit(shipRoot);

            // create the collision entity we use for dynamics simulation
            rootEntity = ((SphereCollisionMove)shipRoot.CollisionMove).Entity;

            // Create a joint which lets it spin but only on the y axis
            rootJoint = new RevoluteJoint(rootEntity, shipEntity, Vector3.Zero, Vector3.Forward);
            // Servo mode drives the model's angle about the joint toward Servo.Goal, which Update
            // sets every frame.
            rootJoint.Motor.Settings.Mode = MotorMode.Servomechanism;
            rootJoint.Motor.IsActive = true;
            // Both entities must exist in the space before this point, which is why shipRoot is
            // submitted first.
            TraverseApplication.Physics.Space.Add(rootJoint);

            // Contraints to prevent the ship from moving in y or rolling on x and z
            TraverseApplication.Physics.Space.Add(new PointOnPlaneJoint(GameplayState.Origin, rootEntity, Vector3.Zero, Vector3.Up, Vector3.Zero));
            // These two joints hold the root on a horizontal plane through the origin and allow it
            // to turn only about the up axis.
            TraverseApplication.Physics.Space.Add(new RevoluteAngularJoint(GameplayState.Origin, rootEntity, Vector3.Up));

            // Create our engine trail objects
            var engineNodes = data.renderModel.Bones.Where(bone =>  {return bone.Name.StartsWith( "Engine" );} ) ;
            foreach (var node in engineNodes)
            {
                // Trails use the bone's local translation as their offset from the ship.
                trails[iCounter] = new EngineTrail(this, node.Transform.Translation, new Color(0, 200, 255), 0.25f, 1.0f, 32, false);

                iCounter++;
            }
        }

        public void ChangeBaseData(StarshipData newData)
        {
            // used to reset and change the model data if its changed in the editor
            baseData = newData;
            // Clearing removes every mesh, but only the first mesh of the new model is added back.
            Clear();
            AddModelMesh(baseData.renderModel.Meshes[ 0 ], null);
            Mass = newData.Mass * 0.5f;
            shipRoot.Mass = newData.Mass * 0.5f;
        }

        public override void Update(GameTime time)
        {
            // update my base physics and position
            base.Update(time);

            // apply forces for thrust and drag
            rootEntity.ApplyImpulse(Vector3.Zero, World.Forward * (baseData.MaxThrust * Throttle));
            // Drag is proportional to velocity, so top speed settles where thrust equals drag:
            // MaxThrust * Throttle / BaseDrag.
            rootEntity.ApplyImpulse(Vector3.Zero, rootEntity.LinearVelocity * -baseData.BaseDrag);

            // manually set an angular velocity for the rudder response
            rootEntity.AngularVelocity = new Vector3(0, baseData.MaxYaw * Rudder * TurnSpeedMod, 0);

            // Apply a manual corrective torque for the angular change emulation if we're above a 10% throttle
            if (Throttle > 0.1f)
                rootJoint.Motor.Settings.Servo.Goal = baseData.MaxYaw * TurnSpeedMod * -Rudder;
            else
                rootJoint.Motor.Settings.Servo.Goal = 0.0f;

            rootJoint.Motor.Settings.Servo.BaseCorrectiveSpeed = baseData.MaxYaw;
            // Servo speed is capped at 90 degrees per second.
            rootJoint.Motor.Settings.Servo.MaxCorrectiveVelocity = MathHelper.PiOver2;

            // Update our trail geometry
            for (var trail = 0; trail < trails.Length; trail++)
                trails[ trail ].Update(time);
        }

        public override void RenderCustomPass(ISceneState scenestate)
        {
            base.RenderCustomPass(scenestate);

            // draw any trails we might have
            for (var trail = 0; trail < trails.Length; trail++)
                trails[ trail ].Draw(scenestate.GameTime);

        }
    }
}
