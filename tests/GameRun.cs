using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Rendering.Gui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TheTraverse.Entities;
using TheTraverse.Gameplay;
using TheTraverse.MainMenu;
using Xunit;

// MonoGame runs one game at a time in a process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TheTraverse.Tests
{
    /// <summary>
    /// Starts the game as Boot does, then plays it as a player would, one frame at a time on fixed
    /// game time: the keys held and the mouse are what the game reads each frame. A run is neither
    /// disposed nor finalized (SDL's shutdown can hang under software GL, and from the finalizer
    /// thread it crashes): each lives until the test process ends.
    /// </summary>
    internal sealed class GameRun : TraverseApplication
    {
        private static readonly TimeSpan frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        private static readonly List<GameRun> runs = new List<GameRun>();
        private GameTime time = new GameTime();

        public Keys[] Held = new Keys[0];
        public MouseState Mouse;

        public GameRun()
        {
            PlayerInput.ReadKeyboard = () => new KeyboardState(Held);
            PlayerInput.ReadMouse = () => Mouse;
            RunOneFrame();
            runs.Add(this);
        }

        public GameState State
        {
            get { return CurrentState; }
        }

        public Starship Ship
        {
            get { return SunBurn.ObjectManager.Objects.OfType<Starship>().Single(); }
        }

        public static GameRun AtMainMenu()
        {
            var game = new GameRun();
            game.PlayUntil(() => game.State is MainMenuState);
            return game;
        }

        /// <summary>
        /// Logged in, with the menu's buttons slid in.
        /// </summary>
        public static GameRun AtMenuButtons()
        {
            var game = AtMainMenu();
            game.Press(Keys.Enter);
            game.Play(3.5f);
            return game;
        }

        public static GameRun InFlight()
        {
            var game = AtMenuButtons();
            game.Click("Play");
            game.PlayUntil(() => game.State is GameplayState);
            return game;
        }

        public void Step()
        {
            time = new GameTime(time.TotalGameTime + frame, frame);
            Update(time);
            Draw(time);
        }

        public void Play(float seconds)
        {
            for (int i = 0; i < (int)Math.Round(seconds * 60); i++)
                Step();
        }

        public void PlayUntil(Func<bool> reached)
        {
            for (int i = 0; !reached(); i++)
            {
                Assert.True(i < 600, "not reached in 10 seconds of game time");
                Step();
            }
        }

        public void Press(Keys key)
        {
            Held = new[] { key };
            Step();
            Held = new Keys[0];
            Step();
        }

        public Label Label(string text)
        {
            return Labels().Single(label => label.Text == text);
        }

        public Button Button(string text)
        {
            return Controls<Button>().Single(button => button.Text == text);
        }

        /// <summary>
        /// Holds the left button down over the button, then lets go.
        /// </summary>
        public void Click(string button)
        {
            Button target = Button(button);
            Mouse = new MouseState(target.X + target.Width / 2, target.Y + target.Height / 2, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            Step();
            Mouse = new MouseState(Mouse.X, Mouse.Y, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            Step();
        }

        /// <summary>
        /// Whether the game has called Exit: MonoGame then ends its loop, and Run returns.
        /// </summary>
        public bool ExitRequested
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
        }

        public Label[] Labels()
        {
            return Controls<Label>();
        }

        private T[] Controls<T>() where T : Control
        {
            return SunBurn.GetManager<GuiManager>(true).Screens.SelectMany(screen => screen.Controls).OfType<T>().ToArray();
        }
    }
}
