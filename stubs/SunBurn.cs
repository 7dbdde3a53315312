// Stand-in for the SunBurn lighting engine (SynapseGaming.LightingSystem.*): a plain scene and
// manager registry that lets the game's code run. Scene objects keep their model meshes, follow their
// physics entity and run their components; SunBurnLayer draws them with BasicEffect's default
// lighting. Nothing is shadowed or post-processed, and scene files made in the editor are not read.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BEPUphysics.Entities;
using Indiefreaks.Xna.Physics;
using SynapseGaming.LightingSystem.Collision;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Core
{
    public enum DetailPreference
    {
        None,
        Lowest
    }

    public enum UpdateType
    {
        None,
        Automatic
    }

    public enum ObjectVisibility
    {
        Rendered,
        None
    }

    /// <summary>
    /// A scene's lighting and fog settings, loaded from content; the plain renderer uses none.
    /// </summary>
    public class SceneEnvironment
    {
    }

    public static class SplashScreen
    {
        public static bool DisplayComplete { get; internal set; }
    }

    /// <summary>
    /// The detail the game asks for; the plain renderer has one detail only.
    /// </summary>
    public class SystemPreferences
    {
        public DetailPreference PostProcessingDetail { get; set; }
        public DetailPreference EffectDetail { get; set; }
        public DetailPreference LightingDetail { get; set; }
        public DetailPreference ShadowDetail { get; set; }
    }
}

namespace SynapseGaming.LightingSystem.Collision
{
    /// <summary>
    /// What moves a scene object: the object's World follows the entity.
    /// </summary>
    public abstract class CollisionMove
    {
        protected CollisionMove(Entity entity)
        {
            Entity = entity;
        }

        public Entity Entity { get; }
    }
}

namespace SynapseGaming.LightingSystem.Serialization
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SerializeMemberAttribute : Attribute
    {
    }
}

namespace SynapseGaming.LightingSystem.Components
{
    using SynapseGaming.LightingSystem.Rendering;

    public abstract class BaseComponent
    {
        internal abstract void Attach(ISceneEntity parent);

        public virtual void OnUpdate(GameTime gametime)
        {
        }
    }

    /// <summary>
    /// A component of a scene object of type T, run on each update of that object.
    /// </summary>
    public abstract class BaseComponentAutoSerialization<T> : BaseComponent where T : class, ISceneEntity
    {
        public T ParentObject { get; private set; }

        internal override void Attach(ISceneEntity parent)
        {
            ParentObject = (T)parent;
        }
    }
}

namespace SynapseGaming.LightingSystem.Editor
{
    using SynapseGaming.LightingSystem.Rendering;

    /// <summary>
    /// The in-game scene editor: a plain manager that edits nothing.
    /// </summary>
    public class SunBurnEditor : IManager
    {
        public SunBurnEditor(SunBurnRoot sunBurn)
        {
        }

        public void Update(GameTime gameTime)
        {
        }
    }
}

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// A part of the engine that the root updates once a frame, in the order they were added.
    /// </summary>
    public interface IManager
    {
        void Update(GameTime gameTime);
    }

    /// <summary>
    /// The engine's root: its managers and its scene.
    /// </summary>
    public class SunBurnRoot
    {
        private readonly List<IManager> managers = new List<IManager>();

        public ObjectManager ObjectManager { get; } = new ObjectManager();
        public LightManager LightManager { get; } = new LightManager();

        public PostProcessManager PostProcessManager
        {
            get { return GetManager<PostProcessManager>(true); }
        }

        public void AddManager(IManager manager)
        {
            managers.Add(manager);
        }

        public T GetManager<T>(bool required) where T : class
        {
            foreach (var manager in managers)
                if (manager is T found)
                    return found;
            if (required)
                throw new InvalidOperationException("No manager of type " + typeof(T).Name + " was added.");
            return null;
        }

        internal void Update(GameTime gameTime)
        {
            foreach (var manager in managers.ToArray())
                manager.Update(gameTime);
            ObjectManager.Update(gameTime);
        }
    }

    public class ObjectManager
    {
        internal readonly List<SceneObject> Objects = new List<SceneObject>();

        /// <summary>
        /// Adds the object to the scene, and its collision entity to the physics space.
        /// </summary>
        public void Submit(SceneObject sceneObject)
        {
            Objects.Add(sceneObject);
            if (sceneObject.CollisionMove != null)
                Indiefreaks.Xna.Core.Application.SunBurn.GetManager<BEPUPhysicsManager>(true).Space.Add(sceneObject.CollisionMove.Entity);
        }

        public void Unload()
        {
            Objects.Clear();
        }

        internal void Update(GameTime gameTime)
        {
            foreach (var sceneObject in Objects.ToArray())
                if (sceneObject.UpdateType == UpdateType.Automatic)
                    sceneObject.Update(gameTime);
        }
    }

    /// <summary>
    /// The scene's lights: the plain renderer has none to unload.
    /// </summary>
    public class LightManager
    {
        public void Unload()
        {
        }
    }

    /// <summary>
    /// Post-processing: a plain manager that applies none.
    /// </summary>
    public class PostProcessManager : IManager
    {
        public PostProcessManager(SunBurnRoot sunBurn)
        {
        }

        public void AddPostProcessor(HighDynamicRangePostProcessor postProcessor)
        {
        }

        public void Update(GameTime gameTime)
        {
        }
    }

    public class HighDynamicRangePostProcessor
    {
    }

    public interface ISceneEntity
    {
        Matrix World { get; set; }
    }

    public interface ISceneState
    {
        Matrix View { get; }
        Matrix Projection { get; }
        Matrix ViewToWorld { get; }
        GameTime GameTime { get; }
    }

    /// <summary>
    /// What a camera sees, and the frame's time once a layer draws with it.
    /// </summary>
    public class SceneState : ISceneState
    {
        private Matrix view;

        public Matrix View
        {
            get { return view; }
            internal set
            {
                view = value;
                ViewToWorld = Matrix.Invert(value);
            }
        }

        public Matrix Projection { get; internal set; }
        public Matrix ViewToWorld { get; private set; }
        public GameTime GameTime { get; internal set; }
    }

    public class RenderableMesh
    {
        internal RenderableMesh(ModelMesh mesh, Matrix meshToObject)
        {
            Mesh = mesh;
            MeshToObject = meshToObject;
        }

        internal ModelMesh Mesh { get; }
        public Matrix MeshToObject { get; set; }
    }

    public class RenderableMeshCollection : List<RenderableMesh>
    {
    }

    public class SceneObject : ISceneEntity
    {
        private readonly List<BaseComponent> components = new List<BaseComponent>();
        private float mass;

        public SceneObject()
        {
            World = Matrix.Identity;
        }

        public SceneObject(Model model, string name) : this()
        {
            foreach (ModelMesh mesh in model.Meshes)
                AddModelMesh(mesh, null);
        }

        public Matrix World { get; set; }
        public UpdateType UpdateType { get; set; }
        public ObjectVisibility Visibility { get; set; }
        public CollisionMove CollisionMove { get; set; }
        public RenderableMeshCollection RenderableMeshes { get; } = new RenderableMeshCollection();

        public float Mass
        {
            get { return mass; }
            set
            {
                mass = value;
                if (CollisionMove != null)
                    CollisionMove.Entity.Mass = value;
            }
        }

        /// <summary>
        /// Adds the mesh placed by its bones. The plain renderer draws it with the mesh's own
        /// effect, so the effect passed is not used.
        /// </summary>
        public void AddModelMesh(ModelMesh mesh, Effect effect)
        {
            Matrix meshToObject = Matrix.Identity;
            for (ModelBone bone = mesh.ParentBone; bone != null; bone = bone.Parent)
                meshToObject *= bone.Transform;
            RenderableMeshes.Add(new RenderableMesh(mesh, meshToObject));
        }

        public void Clear()
        {
            RenderableMeshes.Clear();
        }

        /// <summary>
        /// The plain renderer neither culls nor collides by bounds, so it keeps none.
        /// </summary>
        public void CalculateBounds()
        {
        }

        /// <summary>
        /// Attaches a component: it runs on every update of this object.
        /// </summary>
        public void AddComponent(BaseComponent component)
        {
            component.Attach(this);
            components.Add(component);
        }

        /// <summary>
        /// Follows the collision entity, then runs the components.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (CollisionMove != null)
                World = CollisionMove.Entity.WorldTransform;
            foreach (var component in components)
                component.OnUpdate(gameTime);
        }

        public virtual void RenderCustomPass(ISceneState sceneState)
        {
        }
    }
}
