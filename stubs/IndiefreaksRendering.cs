// Stand-in for the Indiefreaks game framework's rendering (Indiefreaks.Xna.Rendering, .Camera, .Gui):
// layers, the SunBurn scene layer and splash, cameras and text-only GUI screens, written from the
// game's calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Camera;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Rendering
{
    public enum Renderers
    {
        SunBurn
    }

    public class Layer
    {
        public Layer(GameState gameState)
        {
            GameState = gameState;
            IsVisible = true;
        }

        public GameState GameState { get; }
        public bool IsVisible { get; set; }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    /// <summary>
    /// Draws the SunBurn scene with the active camera: each visible object's meshes, then each
    /// object's custom pass. The named scene is engine data and is not loaded.
    /// </summary>
    public class SunBurnLayer : Layer
    {
        public SunBurnLayer(GameState gameState, string contentRoot, string sceneName) : base(gameState)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = Application.Graphics.GraphicsDevice;
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;

            SceneState sceneState = Application.SunBurn.GetManager<ICameraManager>(true).ActiveCamera.SceneState;
            sceneState.GameTime = gameTime;
            SceneObject[] objects = Application.SunBurn.ObjectManager.Objects.ToArray();
            foreach (var sceneObject in objects)
            {
                if (sceneObject.Visibility == ObjectVisibility.None)
                    continue;
                foreach (var renderable in sceneObject.RenderableMeshes)
                {
                    foreach (BasicEffect effect in renderable.Mesh.Effects)
                    {
                        // Each mesh is lit by BasicEffect's default three-light rig in this stub,
                        // while SunBurn itself lights the scene through its own renderer with the
                        // scene's lights and shadows, none of which is used here.
                        effect.EnableDefaultLighting();
                        effect.World = renderable.MeshToObject * sceneObject.World;
                        effect.View = sceneState.View;
                        effect.Projection = sceneState.Projection;
                    }
                    renderable.Mesh.Draw();
                }
            }
            foreach (var sceneObject in objects)
                sceneObject.RenderCustomPass(sceneState);
        }
    }

    /// <summary>
    /// The engine's splash: a plain screen of one colour, shown for three seconds.
    /// </summary>
    public class SunBurnSplashScreen : Layer
    {
        private float shown;

        public SunBurnSplashScreen(GameState gameState, bool isVisible) : base(gameState)
        {
            IsVisible = isVisible;
            SplashScreen.DisplayComplete = false;
        }

        public override void Draw(GameTime gameTime)
        {
            Application.Graphics.GraphicsDevice.Clear(new Color(24, 32, 64));
            shown += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (shown >= 3f)
                SplashScreen.DisplayComplete = true;
        }
    }
}

namespace Indiefreaks.Xna.Rendering.Camera
{
    public interface ICameraManager
    {
        Camera3D ActiveCamera { get; }
        void Submit(Camera3D camera);
    }

    /// <summary>
    /// The last camera submitted is the active one.
    /// </summary>
    internal class CameraManager : ICameraManager, IManager
    {
        public Camera3D ActiveCamera { get; private set; }

        public void Submit(Camera3D camera)
        {
            ActiveCamera = camera;
            camera.Update(0f);
        }

        public void Update(GameTime gameTime)
        {
            ActiveCamera?.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }
    }

    public abstract class Camera3D
    {
        protected Camera3D(float aspectRatio, float fieldOfView, float nearPlane, float farPlane)
        {
            SceneState.Projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane);
        }

        public SceneState SceneState { get; } = new SceneState();
        public SceneEnvironment SceneEnvironment { get; set; }

        internal abstract void Update(float dt);
    }

    public class TargetCamera3D : Camera3D
    {
        public TargetCamera3D(float aspectRatio, float fieldOfView, float nearPlane, float farPlane)
            : base(aspectRatio, fieldOfView, nearPlane, farPlane)
        {
        }

        public Vector3 Position { get; set; }
        public Vector3 TargetPosition { get; set; }

        internal override void Update(float dt)
        {
            SceneState.View = Matrix.CreateLookAt(Position, TargetPosition, Vector3.Up);
        }
    }

    /// <summary>
    /// A spring of the given stiffness and damping pulls the camera, of the given mass, toward the
    /// desired offset in the target's space; it looks at the target offset, also in that space.
    /// </summary>
    public class ChaseFreeCamera3D : Camera3D
    {
        private Vector3 position, velocity;

        public ChaseFreeCamera3D(float aspectRatio, float fieldOfView, float nearPlane, float farPlane)
            : base(aspectRatio, fieldOfView, nearPlane, farPlane)
        {
        }

        public ISceneEntity TargetEntity { get; set; }
        public Vector3 DesiredPositionOffset { get; set; }
        public Vector3 TargetPositionOffset { get; set; }
        public float Mass { get; set; }
        public float Stiffness { get; set; }
        public float Damping { get; set; }

        /// <summary>
        /// Puts the camera at rest at its desired position.
        /// </summary>
        public void Reset()
        {
            position = Vector3.Transform(DesiredPositionOffset, TargetEntity.World);
            velocity = Vector3.Zero;
            Update(0f);
        }

        internal override void Update(float dt)
        {
            Vector3 stretch = position - Vector3.Transform(DesiredPositionOffset, TargetEntity.World);
            velocity += (-Stiffness * stretch - Damping * velocity) / Mass * dt;
            position += velocity * dt;
            SceneState.View = Matrix.CreateLookAt(position, Vector3.Transform(TargetPositionOffset, TargetEntity.World), Vector3.Up);
        }
    }
}

namespace Indiefreaks.Xna.Rendering.Gui
{
    public interface IGuiManager
    {
        void AddScreen(Screen screen);
        void Clear();
    }

    public class GuiManager : IGuiManager, IManager
    {
        internal readonly List<Screen> Screens = new List<Screen>();

        public GuiManager(SunBurnRoot sunBurn)
        {
        }

        public void AddScreen(Screen screen)
        {
            Screens.Add(screen);
        }

        public void Clear()
        {
            Screens.Clear();
        }

        public void Update(GameTime gameTime)
        {
            foreach (var screen in Screens.ToArray())
                screen.Update();
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            foreach (var screen in Screens)
                if (screen.IsVisible)
                    screen.Draw(spriteBatch);
        }
    }

    /// <summary>
    /// A screen of Controls. One that takes input, once focused, passes its player's left clicks to
    /// the buttons under the mouse.
    /// </summary>
    public class Screen
    {
        internal readonly List<Control> Controls = new List<Control>();
        private readonly bool takesInput;
        private readonly PlayerInput input;
        private bool focused, wasPressed;

        public Screen(bool isVisible, bool takesInput, PlayerInput input)
        {
            IsVisible = isVisible;
            this.takesInput = takesInput;
            this.input = input;
        }

        public bool IsVisible { get; set; }

        public void Add(Control control)
        {
            Controls.Add(control);
        }

        public void SetFocus()
        {
            focused = takesInput && input != null;
        }

        internal void Update()
        {
            if (!focused)
                return;
            MouseState mouse = input.KeyboardMouseState.MouseState;
            bool pressed = mouse.LeftButton == ButtonState.Pressed;
            if (pressed && !wasPressed && IsVisible)
                foreach (var control in Controls.ToArray())
                    if (control is Button button && new Rectangle(button.X, button.Y, button.Width, button.Height).Contains(mouse.X, mouse.Y))
                        button.Click();
            wasPressed = pressed;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            foreach (var control in Controls)
                control.Draw(spriteBatch);
        }
    }

    /// <summary>
    /// A line of text in a SpriteFont, measured once its font has loaded.
    /// </summary>
    public abstract class Control : IContentHost
    {
        private readonly string fontAsset;
        private SpriteFont font;

        protected Control(string fontAsset, string text)
        {
            this.fontAsset = fontAsset;
            Text = text;
            TextColor = Color.White;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public string Text { get; set; }
        public Color TextColor { get; set; }

        public int Width
        {
            get { return font == null ? 0 : (int)font.MeasureString(Text).X; }
        }

        public int Height
        {
            get { return font == null ? 0 : (int)font.MeasureString(Text).Y; }
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            font = manager.Load<SpriteFont>(fontAsset);
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            if (font != null)
                spriteBatch.DrawString(font, Text, new Vector2(X, Y), TextColor);
        }
    }

    public class Label : Control
    {
        public Label(string fontAsset, string text) : base(fontAsset, text)
        {
        }
    }

    public class Button : Control
    {
        public Button(string fontAsset, string text) : base(fontAsset, text)
        {
        }

        public event EventHandler Clicked;

        internal void Click()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
