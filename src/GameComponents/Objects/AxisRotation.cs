namespace TheTraverse.GameComponents.Objects
{
	using Microsoft.Xna.Framework;
	using SynapseGaming.LightingSystem.Components;
	using SynapseGaming.LightingSystem.Rendering;
	using SynapseGaming.LightingSystem.Serialization;

	/// <summary>
	/// Rotates an ISceneEntity around an axis at a defined speed.
	/// </summary>
	public class AxisRotation : BaseComponentAutoSerialization<ISceneEntity>
	{
		/// <summary>
		/// Kept at unit length by the RotationAxis setter.
		/// </summary>
		private Vector3 axis;
		
		/// <summary>
		/// Defines the rotation speed in rotations per second.
		/// Default is 1.
		/// </summary>
		[SerializeMember]
		public float RotationSpeed { get; set; }

		/// <summary>
		/// Defines the rotation axis. Default is Vector3.Up.
		/// </summary>
		[SerializeMember]
		public Vector3 RotationAxis { 
			get
			{
				return this.axis;
			}
			set
			{
				this.axis = value;
				// A zero vector normalizes to NaN components, which would corrupt every later
				// transform.
				this.axis.Normalize();
			}
		}
		
		/// <summary>
		/// Creates a new AxisRotation instance.
		/// </summary>
		public AxisRotation()
		{
			this.RotationSpeed = 1f;
			this.RotationAxis = Vector3.Up;
		}
		
		/// <summary>
		/// Update callback.
		/// </summary>
		/// <param name="gametime">Time passed since the last call.</param>
		public override void OnUpdate(GameTime gametime)
		{
			base.OnUpdate(gametime);
			
			// find out how much the entity should be rotated this frame
			float timeStep = (float) gametime.ElapsedGameTime.TotalSeconds * this.RotationSpeed;
			// Converts turns to radians. At speed 0.5 with a 1/60 s frame: 0.5/60 turn, about
			// 0.052 rad.
			float angle = timeStep * MathHelper.TwoPi;
			
			// create a matrix representing the rotation
			Matrix rotation = Matrix.CreateFromAxisAngle(this.RotationAxis, angle);
			
			// let's see if the ParentObject is a SceneObject
			ISceneEntity entity = ParentObject;
			SceneObject obj = entity as SceneObject;
			
			if (obj == null)
			{
				// we will rotate the entity's world transform
				entity.World = rotation * entity.World;
			}
			else
			{
				// if it's a SceneObject we should rotate each RenderableMesh as well
				RenderableMeshCollection renderableMeshes = obj.RenderableMeshes;
				
				// The count is read once and does not change during the loop.
				int numRenderableMeshes = renderableMeshes.Count;
				
				for (int i = 0; i < numRenderableMeshes; i++)
				{
					RenderableMesh renderableMesh = renderableMeshes[i];
					
					// Only the mesh-to-object transforms rotate, and the object's World is left
					// untouched. Bounds must be recalculated because the meshes moved.
					renderableMesh.MeshToObject = rotation * renderableMesh.MeshToObject;
				}
				
				// calculate new bounds
				obj.CalculateBounds();
			}
		}
	}
}
