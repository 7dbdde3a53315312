// Stand-in for BEPUphysics 1: the members the game calls, doing the work simply. Entities move by
// their velocities; each joint then holds its second entity to the first by correcting its state.
// Nothing collides, so entities carry no volume.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BEPUphysics.CollisionShapes;
using BEPUphysics.Constraints;
using BEPUphysics.Constraints.TwoEntity.Motors;
using BEPUphysics.Entities;

namespace BEPUphysics
{
    public class Space
    {
        private readonly List<Entity> entities = new List<Entity>();
        private readonly List<Constraint> constraints = new List<Constraint>();

        public void Add(Entity entity)
        {
            entities.Add(entity);
        }

        public void Add(Constraint constraint)
        {
            constraints.Add(constraint);
        }

        /// <summary>
        /// Moves every entity by its velocities, then lets the joints correct them: one pass per
        /// joint, so a chain of joints settles whatever order they were added in.
        /// </summary>
        public void Update(float dt)
        {
            foreach (var entity in entities)
                entity.Integrate(dt);
            foreach (var constraint in constraints)
                constraint.Update(dt);
            for (int pass = 0; pass < constraints.Count; pass++)
                foreach (var constraint in constraints)
                    constraint.Solve();
        }
    }
}

namespace BEPUphysics.CollisionShapes
{
    public abstract class EntityShape
    {
    }
}

namespace BEPUphysics.CollisionShapes.ConvexShapes
{
    public class SphereShape : EntityShape
    {
        public SphereShape(float radius)
        {
        }
    }
}

namespace BEPUphysics.Entities
{
    public class Entity
    {
        /// <summary>
        /// An entity made from a shape alone has no mass: it is kinematic, and impulses leave it be.
        /// </summary>
        public Entity(EntityShape shape) : this(Vector3.Zero, 0f)
        {
        }

        protected Entity(Vector3 position, float mass)
        {
            Position = position;
            Orientation = Quaternion.Identity;
            Mass = mass;
        }

        public Vector3 Position { get; set; }
        public Quaternion Orientation { get; set; }
        public Vector3 LinearVelocity { get; set; }
        public Vector3 AngularVelocity { get; set; }
        public float Mass { get; set; }

        public Matrix WorldTransform
        {
            get { return Matrix.CreateFromQuaternion(Orientation) * Matrix.CreateTranslation(Position); }
        }

        public void ApplyImpulse(Vector3 position, Vector3 impulse)
        {
            if (Mass > 0f)
                LinearVelocity += impulse / Mass;
        }

        internal void Integrate(float dt)
        {
            Position += LinearVelocity * dt;
            float speed = AngularVelocity.Length();
            if (speed > 0f)
                Orientation = Quaternion.Normalize(Quaternion.Concatenate(Orientation, Quaternion.CreateFromAxisAngle(AngularVelocity / speed, speed * dt)));
        }
    }
}

namespace BEPUphysics.Entities.Prefabs
{
    public class Box : Entity
    {
        public Box(Vector3 position, float mass) : base(position, mass)
        {
        }
    }

    public class Sphere : Entity
    {
        public Sphere(Vector3 position, float mass) : base(position, mass)
        {
        }
    }
}

namespace BEPUphysics.Constraints
{
    /// <summary>
    /// Ties entity B to entity A. Update runs once a step; Solve runs once a pass and gives the same
    /// result when repeated.
    /// </summary>
    public abstract class Constraint
    {
        protected readonly Entity A, B;

        protected Constraint(Entity a, Entity b)
        {
            A = a;
            B = b;
        }

        internal virtual void Update(float dt)
        {
        }

        internal abstract void Solve();
    }
}

namespace BEPUphysics.Constraints.TwoEntity.Joints
{
    /// <summary>
    /// Keeps B's point on the plane that moves with A, and B's velocity along it.
    /// </summary>
    public class PointOnPlaneJoint : Constraint
    {
        private readonly Vector3 planeOffset, pointOffset, normal;

        public PointOnPlaneJoint(Entity a, Entity b, Vector3 planeAnchor, Vector3 planeNormal, Vector3 pointAnchor) : base(a, b)
        {
            planeOffset = planeAnchor - a.Position;
            pointOffset = pointAnchor - b.Position;
            normal = Vector3.Normalize(planeNormal);
        }

        internal override void Solve()
        {
            B.Position -= normal * Vector3.Dot(B.Position + pointOffset - (A.Position + planeOffset), normal);
            B.LinearVelocity -= normal * Vector3.Dot(B.LinearVelocity - A.LinearVelocity, normal);
        }
    }

    /// <summary>
    /// Lets B turn, relative to A, only about the free axis.
    /// </summary>
    public class RevoluteAngularJoint : Constraint
    {
        private readonly Vector3 axis;

        public RevoluteAngularJoint(Entity a, Entity b, Vector3 freeAxis) : base(a, b)
        {
            axis = Vector3.Normalize(freeAxis);
        }

        internal override void Solve()
        {
            B.AngularVelocity = A.AngularVelocity + axis * Vector3.Dot(B.AngularVelocity - A.AngularVelocity, axis);
        }
    }
}

namespace BEPUphysics.Constraints.TwoEntity.Motors
{
    public enum MotorMode
    {
        Servomechanism
    }

    public class ServoSettings
    {
        public float Goal { get; set; }
        public float BaseCorrectiveSpeed { get; set; }
        public float MaxCorrectiveVelocity { get; set; } = float.MaxValue;
    }

    public class MotorSettings
    {
        public MotorMode Mode { get; set; }
        public ServoSettings Servo { get; } = new ServoSettings();
    }

    public class RevoluteMotor
    {
        public bool IsActive { get; set; }
        public MotorSettings Settings { get; } = new MotorSettings();
    }
}

namespace BEPUphysics.Constraints.SolverGroups
{
    /// <summary>
    /// B keeps A's position and velocity and turns only about the free axis, given in A's space.
    /// The active servo motor turns B toward its goal angle at the base corrective speed, never
    /// faster than the maximum corrective velocity.
    /// </summary>
    public class RevoluteJoint : Constraint
    {
        private readonly Vector3 offset, axis;
        private float angle;

        public RevoluteJoint(Entity a, Entity b, Vector3 anchor, Vector3 freeAxis) : base(a, b)
        {
            offset = b.Position - a.Position;
            axis = Vector3.Normalize(freeAxis);
        }

        public RevoluteMotor Motor { get; } = new RevoluteMotor();

        internal override void Update(float dt)
        {
            if (!Motor.IsActive)
                return;
            ServoSettings servo = Motor.Settings.Servo;
            float step = Math.Min(servo.BaseCorrectiveSpeed, servo.MaxCorrectiveVelocity) * dt;
            angle += MathHelper.Clamp(servo.Goal - angle, -step, step);
        }

        internal override void Solve()
        {
            B.Orientation = Quaternion.Concatenate(Quaternion.CreateFromAxisAngle(axis, angle), A.Orientation);
            B.Position = A.Position + Vector3.Transform(offset, A.Orientation);
            B.LinearVelocity = A.LinearVelocity;
            B.AngularVelocity = A.AngularVelocity;
        }
    }
}
