// Stand-in for the Indiefreaks game framework's core (Indiefreaks.Xna.Core): the game loop of
// states and layers, content hosts, fades, timers and interpolators, written from the game's calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering;
using Indiefreaks.Xna.Rendering.Camera;
using Indiefreaks.Xna.Rendering.Gui;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Core
{
    /// <summary>
    /// Each frame updates input, the SunBurn managers and scene, timers and interpolators, then the
    /// current state; it draws the state, then the GUI screens, then the fade.
    /// </summary>
    public class Application : Game
    {
        private GameState pending;
        private bool drawn;
        private SpriteBatch spriteBatch;
        private Texture2D blank;
        private Color fadeColor;
        private float fadeFrom, fadeTo, fadeSeconds, fadeElapsed;

        public Application(string title, string contentRoot)
        {
            Instance = this;
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = contentRoot;
            ContentManager = Content;
            SunBurn = new SunBurnRoot();
            Window.Title = title;
        }

        public static GraphicsDeviceManager Graphics { get; private set; }
        public static ContentManager ContentManager { get; private set; }
        public static SunBurnRoot SunBurn { get; private set; }
        public static Application Instance { get; private set; }

        public InputManager Input { get; } = new InputManager();
        internal GameState CurrentState { get; private set; }
        public SystemPreferences SunBurnSystemPreferences { get; } = new SystemPreferences();

        protected override void Initialize()
        {
            SunBurn.AddManager(new CameraManager());
            InitializeSunBurn();
            base.Initialize();
        }

        protected virtual void InitializeSunBurn()
        {
        }

        /// <summary>
        /// SunBurn is the only renderer, and SunBurnLayer draws with it; nothing needs creating.
        /// </summary>
        public void CreateRenderer(Renderers renderer)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            blank = new Texture2D(GraphicsDevice, 1, 1);
            blank.SetData(new[] { Color.White });
        }

        public void LoadGameState(GameState state)
        {
            Show(state);
            state.LoadState();
        }

        /// <summary>
        /// Shows the loading state, and loads the state once the loading state has been drawn.
        /// </summary>
        public void LoadGameState(GameState state, LoadingGameState loading)
        {
            LoadGameState(loading);
            loading.Await(state);
            pending = state;
        }

        /// <summary>
        /// Switching states ends any fade.
        /// </summary>
        internal void Show(GameState state)
        {
            CurrentState = state;
            drawn = false;
            Fade(Color.Transparent, 0f, 0f, 0f);
        }

        public void FadeIn(Color color, float seconds)
        {
            Fade(color, 1f, 0f, seconds);
        }

        /// <summary>
        /// The colour holds once faded out, until the next state is shown.
        /// </summary>
        public void FadeOut(Color color, float seconds)
        {
            Fade(color, 0f, 1f, seconds);
        }

        private void Fade(Color color, float from, float to, float seconds)
        {
            fadeColor = color;
            fadeFrom = from;
            fadeTo = to;
            fadeSeconds = seconds;
            fadeElapsed = 0f;
        }

        protected override void Update(GameTime gameTime)
        {
            Input.Update();
            SunBurn.Update(gameTime);
            TimedTask.UpdateAll(gameTime);
            if (pending != null && drawn)
            {
                GameState state = pending;
                pending = null;
                state.LoadState();
            }
            CurrentState?.Update(gameTime);
            fadeElapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            CurrentState?.Draw(gameTime);

            spriteBatch.Begin();
            SunBurn.GetManager<GuiManager>(false)?.Draw(spriteBatch);
            float fade = fadeSeconds > 0f ? MathHelper.Lerp(fadeFrom, fadeTo, Math.Min(fadeElapsed / fadeSeconds, 1f)) : fadeTo;
            if (fade > 0f)
                spriteBatch.Draw(blank, GraphicsDevice.Viewport.Bounds, fadeColor * fade);
            spriteBatch.End();

            drawn = true;
            base.Draw(gameTime);
        }
    }

    public interface IContentHost
    {
        void LoadContent(IContentCatalogue catalogue, ContentManager manager);
        void UnloadContent(IContentCatalogue catalogue);
    }

    public interface IContentCatalogue
    {
        /// <summary>
        /// Once the state has loaded, the host loads at once.
        /// </summary>
        void Add(IContentHost host);
    }

    public class GameState : IContentCatalogue
    {
        private readonly List<Layer> layers = new List<Layer>();
        private readonly List<IContentHost> preloaded = new List<IContentHost>();
        private bool loaded;

        public GameState(string name, Application application, int width, int height, DetailPreference postProcessingDetail, DetailPreference shadowDetail)
        {
            Application = application;
        }

        public event EventHandler LoadingCompleted;

        public Application Application { get; }

        public SunBurnRoot SunBurn
        {
            get { return Application.SunBurn; }
        }

        public IContentCatalogue Content
        {
            get { return this; }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Load()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the visible layers in the order they were added.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            foreach (var layer in layers.ToArray())
                if (layer.IsVisible)
                    layer.Draw(gameTime);
        }

        public void AddLayer(Layer layer)
        {
            layers.Add(layer);
        }

        public void PreLoad(IContentHost host)
        {
            if (loaded)
                host.LoadContent(this, Application.ContentManager);
            else
                preloaded.Add(host);
        }

        void IContentCatalogue.Add(IContentHost host)
        {
            PreLoad(host);
        }

        internal void LoadState()
        {
            Initialize();
            Load();
            foreach (var host in preloaded)
                host.LoadContent(this, Application.ContentManager);
            loaded = true;
            LoadingCompleted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shown while another state loads; switches to it once it has loaded.
    /// </summary>
    public class LoadingGameState : GameState
    {
        public LoadingGameState(string name, Application application)
            : base(name, application, 0, 0, DetailPreference.None, DetailPreference.None)
        {
        }

        internal void Await(GameState state)
        {
            state.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        protected virtual void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            Application.Show((GameState)sender);
        }
    }

    /// <summary>
    /// Work that runs on game time, ticked by the Application each frame until it ends.
    /// </summary>
    public abstract class TimedTask
    {
        private static readonly List<TimedTask> running = new List<TimedTask>();

        protected float Elapsed;

        protected TimedTask()
        {
            running.Add(this);
        }

        /// <summary>
        /// True once the task has ended.
        /// </summary>
        protected abstract bool Advance();

        internal static void UpdateAll(GameTime gameTime)
        {
            foreach (var task in running.ToArray())
            {
                task.Elapsed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (task.Advance())
                    running.Remove(task);
            }
        }
    }

    public class Timer : TimedTask
    {
        private readonly float seconds;
        private readonly bool repeat;
        private readonly Action<Timer> tick;

        private Timer(float seconds, bool repeat, Action<Timer> tick)
        {
            this.seconds = seconds;
            this.repeat = repeat;
            this.tick = tick;
        }

        public static Timer Create(float seconds, bool repeat, Action<Timer> tick)
        {
            return new Timer(seconds, repeat, tick);
        }

        protected override bool Advance()
        {
            if (Elapsed < seconds)
                return false;
            Elapsed -= seconds;
            tick(this);
            return !repeat;
        }
    }

    public enum InterpolatorScales
    {
        /// <summary>
        /// Eases in: the value moves by the square of the time gone.
        /// </summary>
        Quadratic
    }

    public class Interpolator : TimedTask
    {
        private readonly float from, to, seconds;
        private readonly Action<Interpolator> step, completed;

        private Interpolator(float from, float to, float seconds, Action<Interpolator> step, Action<Interpolator> completed)
        {
            this.from = from;
            this.to = to;
            this.seconds = seconds;
            this.step = step;
            this.completed = completed;
        }

        public float Value { get; private set; }

        public static Interpolator Create(float from, float to, float seconds, InterpolatorScales scale, Action<Interpolator> step, Action<Interpolator> completed)
        {
            return new Interpolator(from, to, seconds, step, completed);
        }

        /// <summary>
        /// Steps on every tick and ends exactly on the target, then completes once.
        /// </summary>
        protected override bool Advance()
        {
            float time = Math.Min(Elapsed / seconds, 1f);
            Value = time < 1f ? from + (to - from) * time * time : to;
            step(this);
            if (time < 1f)
                return false;
            completed(this);
            return true;
        }
    }
}
