/*
 * Draws a textured cube around the camera as a background, with one texture per face. The
 * constructor builds a fixed 36-vertex cube and a textured BasicEffect. Setting Name, or a content
 * reload through LoadContent, loads the six face textures into an array whose index order matches
 * both the Faces enum and the vertex blocks. Draw strips the camera's translation from its view so
 * the cube turns only with camera rotation, turns off depth and culling, and renders each face as
 * two triangles with its own texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;

namespace TheTraverse.Entities
{
    class Skybox : Layer, IContentHost
    {
        /// <summary>
        /// Order matches the texture slots in UpdateTextures and the six-vertex blocks in
        /// BuildGeometry, so face i uses textures[i] and vertices i*6 to i*6+5.
        /// </summary>
        public enum Faces
        {
            Top,
            Bottom,
            Left,
            Right,
            Front,
            Back
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // Each assignment reloads all six textures from the application content manager,
                // so the new skybox appears on the next draw.
                UpdateTextures(Application.ContentManager);
            }
        }

        /// <summary>
        /// Holds nulls until Name is set or LoadContent runs, since neither constructor loads
        /// anything by itself.
        /// </summary>
        private Texture2D[] textures;
        private VertexPositionTexture[] vertices;
        private BasicEffect effect;

        public Skybox(GameState state) : base(state)
        {
            textures = new Texture2D[6];
            // Six faces, each made of two triangles of three vertices, with no index buffer.
            vertices = new VertexPositionTexture[ 6 * 6 ];

            BuildGeometry();

            effect = new BasicEffect(Application.Graphics.GraphicsDevice);
            effect.TextureEnabled = true;
            effect.AmbientLightColor = new Vector3(1, 1, 1);

            // Visibility is only switched on from this handler, once the owning state reports that
            // loading has finished.
            state.LoadingCompleted += OnLoadCompleted;
        }

        /// <summary>
        /// The chained constructor runs first, so the geometry, effect and texture array exist
        /// before the Name setter loads textures into them.
        /// </summary>
        public Skybox(GameState state, string name) : this(state)
        {
            Name = name;
        }

        /// <summary>
        /// Builds a cube spanning -1 to 1 on every axis. Each face's six vertices are corners A, B,
        /// C, D, C, B, giving triangles ABC and DCB that share the B–C diagonal.
        /// </summary>
        private void BuildGeometry()
        {
            // Top face, all vertices at y = 1.
            vertices[ 0 ].Position = new Vector3(-1, 1, -1);
            vertices[ 1 ].Position = new Vector3(1, 1, -1);
            vertices[ 2 ].Position = new Vector3(-1, 1, 1);
            vertices[ 3 ].Position = new Vector3(1, 1, 1);
            vertices[ 4 ].Position = new Vector3(-1, 1, 1);
            vertices[ 5 ].Position = new Vector3(1, 1, -1);

            // A maps to the texture's top-left (0,0) and D to its bottom-right (1,1), so each quad
            // shows its whole image; every face repeats this layout.
            vertices[ 0 ].TextureCoordinate = new Vector2(0, 0);
            vertices[ 1 ].TextureCoordinate = new Vector2(1, 0);
            vertices[ 2 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 3 ].TextureCoordinate = new Vector2(1, 1);
            vertices[ 4 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 5 ].TextureCoordinate = new Vector2(1, 0);

            // Bottom face, all vertices at y = -1.
            vertices[ 6 ].Position = new Vector3(-1, -1, 1);
            vertices[ 7 ].Position = new Vector3(1, -1, 1);
            vertices[ 8 ].Position = new Vector3(-1, -1, -1);
            vertices[ 9 ].Position = new Vector3(1, -1, -1);
            vertices[ 10 ].Position = new Vector3(-1, -1, -1);
            vertices[ 11 ].Position = new Vector3(1, -1, 1);

            vertices[ 6 ].TextureCoordinate = new Vector2(0, 0);
            vertices[ 7 ].TextureCoordinate = new Vector2(1, 0);
            vertices[ 8 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 9 ].TextureCoordinate = new Vector2(1, 1);
            vertices[ 10 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 11 ].TextureCoordinate = new Vector2(1, 0);

            // Left face, all vertices at x = -1.
            vertices[ 12 ].Position = new Vector3(-1, 1, -1);
            vertices[ 13 ].Position = new Vector3(-1, 1, 1);
            vertices[ 14 ].Position = new Vector3(-1, -1, -1);
            vertices[ 15 ].Position = new Vector3(-1, -1, 1);
            vertices[ 16 ].Position = new Vector3(-1, -1, -1);
            vertices[ 17 ].Position = new Vector3(-1, 1, 1);

            vertices[ 12 ].TextureCoordinate = new Vector2(0, 0);
            vertices[ 13 ].TextureCoordinate = new Vector2(1, 0);
            vertices[ 14 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 15 ].TextureCoordinate = new Vector2(1, 1);
            vertices[ 16 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 17 ].TextureCoordinate = new Vector2(1, 0);

            // Right face, all vertices at x = 1.
            vertices[ 18 ].Position = new Vector3(1, 1, 1);
            vertices[ 19 ].Position = new Vector3(1, 1, -1);
            vertices[ 20 ].Position = new Vector3(1, -1, 1);
            vertices[ 21 ].Position = new Vector3(1, -1, -1);
            vertices[ 22 ].Position = new Vector3(1, -1, 1);
            vertices[ 23 ].Position = new Vector3(1, 1, -1);

            vertices[ 18 ].TextureCoordinate = new Vector2(0, 0);
            vertices[ 19 ].TextureCoordinate = new Vector2(1, 0);
            vertices[ 20 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 21 ].TextureCoordinate = new Vector2(1, 1);
            vertices[ 22 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 23 ].TextureCoordinate = new Vector2(1, 0);

            // Front face, all vertices at z = 1.
            vertices[ 24 ].Position = new Vector3(-1, 1, 1);
            vertices[ 25 ].Position = new Vector3(1, 1, 1);
            vertices[ 26 ].Position = new Vector3(-1, -1, 1);
            vertices[ 27 ].Position = new Vector3(1, -1, 1);
            vertices[ 28 ].Position = new Vector3(-1, -1, 1);
            vertices[ 29 ].Position = new Vector3(1, 1, 1);

            vertices[ 24 ].TextureCoordinate = new Vector2(0, 0);
            vertices[ 25 ].TextureCoordinate = new Vector2(1, 0);
            vertices[ 26 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 27 ].TextureCoordinate = new Vector2(1, 1);
            vertices[ 28 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 29 ].TextureCoordinate = new Vector2(1, 0);

            // Back face, all vertices at z = -1.
            vertices[ 30 ].Position = new Vector3(1, 1, -1);
            vertices[ 31 ].Position = new Vector3(-1, 1, -1);
            vertices[ 32 ].Position = new Vector3(1, -1, -1);
            vertices[ 33 ].Position = new Vector3(-1, -1, -1);
            vertices[ 34 ].Position = new Vector3(1, -1, -1);
            vertices[ 35 ].Position = new Vector3(-1, 1, -1);

            vertices[ 30 ].TextureCoordinate = new Vector2(0, 0);
            vertices[ 31 ].TextureCoordinate = new Vector2(1, 0);
            vertices[ 32 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 33 ].TextureCoordinate = new Vector2(1, 1);
            vertices[ 34 ].TextureCoordinate = new Vector2(0, 1);
            vertices[ 35 ].TextureCoordinate = new Vector2(1, 0);
        }

        /// <summary>
        /// Paths follow a fixed pattern: with Name "nebula" the top face loads
        /// "Textures/Skyboxes/nebula_top". Slots are filled in Faces order.
        /// </summary>
        private void UpdateTextures(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            textures[ 0 ] = content.Load<Texture2D>("Textures/Skyboxes/" + Name + "_top");
            textures[ 1 ] = content.Load<Texture2D>("Textures/Skyboxes/" + Name + "_bottom");
            textures[ 2 ] = content.Load<Texture2D>("Textures/Skyboxes/" + Name + "_left");
            textures[ 3 ] = content.Load<Texture2D>("Textures/Skyboxes/" + Name + "_right");
            textures[ 4 ] = content.Load<Texture2D>("Textures/Skyboxes/" + Name + "_front");
            textures[ 5 ] = content.Load<Texture2D>("Textures/Skyboxes/" + Name + "_back");
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Set texture sampler state to use clamping.
            SamplerState skyboxSampler = new SamplerState();
            // Clamping stops the sampler from blending in texels from the opposite edge at a
            // face's border, which would show as seams along the cube's edges.
            skyboxSampler.AddressU = TextureAddressMode.Clamp;
            skyboxSampler.AddressV = TextureAddressMode.Clamp;
            Application.Graphics.GraphicsDevice.SamplerStates[ 0 ] = skyboxSampler;

            // Ensure we don't use z-culling for the skybox.
            DepthStencilState depthState = new DepthStencilState();
            // With the depth buffer off, the cube neither tests nor writes depth, so anything
            // drawn after it covers it despite the cube's small size.
            depthState.DepthBufferEnable = false;
            Application.Graphics.GraphicsDevice.DepthStencilState = depthState;

            // Ensure we don't cull front faces (as our skybox has inverted normals)
            RasterizerState rasterizerState = new RasterizerState();
            // The camera sits inside the cube, so culling by winding order would drop faces seen
            // from within.
            rasterizerState.CullMode = CullMode.None;
            Application.Graphics.GraphicsDevice.RasterizerState = rasterizerState;

            // Set basic shader state to render the skybox (without lighting)
            Vector3 scale, translation;
            Quaternion rotation;
            // The camera's view matrix is split into its parts so that only the rotation is reused
            // and the translation is discarded.
            Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneState.View.Decompose(out scale, out rotation, out translation);

            // Without translation the camera stays at the cube's center. A camera at (100, 0, 50)
            // still sees the cube around it, so the sky never gets closer or farther.
            effect.View = Matrix.CreateFromQuaternion(rotation);
            // Uses the active camera's projection so the sky lines up with the scene's field of
            // view.
            effect.Projection = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneState.Projection;
            effect.World = Matrix.Identity;

            for (int i = 0; i < 6; ++i)
            {
                // Set the appropriate skybox texture for the face to be drawn.
                effect.Texture = textures[ i ];

                // Apply the shader and draw the cube.
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    // Apply runs after the texture is changed, so the pass sends the new face
                    // texture to the device before drawing.
                    pass.Apply();
                    // Starts at vertex i*6 and draws two triangles. For i = 3 (Right) that is
                    // vertices 18 to 23.
                    Application.Graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, i * 6, 2);
                }
            }
        }

        private void OnLoadCompleted(object sender, System.EventArgs e)
        {
            this.IsVisible = true;
        }

        #region IContentHost Members

        /// <summary>
        /// Uses the manager passed in rather than Application.ContentManager, and relies on Name
        /// already being set.
        /// </summary>
        public void LoadContent(IContentCatalogue catalogue, Microsoft.Xna.Framework.Content.ContentManager manager)
        {
            // Callback for if the application is reloaded.
            UpdateTextures(manager);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        #endregion
    }
}
