// Stand-in for the Indiefreaks game framework's players, input and sessions (Indiefreaks.Xna.Input,
// .Logic, .Sessions, .Sessions.Local), written from the game's calls.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Indiefreaks.Xna.Core;
using Indiefreaks.Xna.Input;
using Indiefreaks.Xna.Logic;
using SynapseGaming.LightingSystem.Rendering;

namespace Indiefreaks.Xna.Logic
{
    public enum LogicalPlayerIndex
    {
        One
    }
}

namespace Indiefreaks.Xna.Input
{
    public class InputManager
    {
        private readonly PlayerInput[] players =
        {
            new PlayerInput(PlayerIndex.One), new PlayerInput(PlayerIndex.Two),
            new PlayerInput(PlayerIndex.Three), new PlayerInput(PlayerIndex.Four)
        };

        internal IEnumerable<PlayerInput> Players
        {
            get { return players; }
        }

        public PlayerInput GetPlayerInput(PlayerIndex index)
        {
            return players[(int)index];
        }

        internal void Update()
        {
            foreach (var player in players)
                player.Update();
        }
    }

    /// <summary>
    /// One player's devices, read once a frame. With keyboard and mouse input on, Enter is Start.
    /// </summary>
    public class PlayerInput
    {
        // Where the keyboard and mouse are read; tests play a player through these.
        internal static Func<KeyboardState> ReadKeyboard = Keyboard.GetState;
        internal static Func<MouseState> ReadMouse = Mouse.GetState;

        private readonly PlayerIndex index;

        internal PlayerInput(PlayerIndex index)
        {
            this.index = index;
        }

        public bool UseKeyboardMouseInput { get; set; }
        public KeyboardMouseState KeyboardMouseState { get; private set; } = new KeyboardMouseState(default, default);
        public PlayerButtons Buttons { get; } = new PlayerButtons();

        internal void Update()
        {
            if (UseKeyboardMouseInput)
                KeyboardMouseState = new KeyboardMouseState(ReadKeyboard(), ReadMouse());
            GamePadState pad = GamePad.GetState(index);
            Buttons.Back.IsPressed = pad.Buttons.Back == ButtonState.Pressed;
            Buttons.Start.IsPressed = pad.Buttons.Start == ButtonState.Pressed || KeyboardMouseState.KeyboardState.IsKeyDown(Keys.Enter);
        }
    }

    public class KeyboardMouseState
    {
        internal KeyboardMouseState(KeyboardState keyboardState, MouseState mouseState)
        {
            KeyboardState = keyboardState;
            MouseState = mouseState;
        }

        public KeyboardState KeyboardState { get; }
        public MouseState MouseState { get; }
    }

    public class PlayerButtons
    {
        public InputButton Back { get; } = new InputButton();
        public InputButton Start { get; } = new InputButton();
    }

    public class InputButton
    {
        public bool IsPressed { get; internal set; }
    }
}

namespace Indiefreaks.Xna.Sessions
{
    public interface ISessionManager
    {
        event EventHandler PlayerLogin;
        event EventHandler SessionCreated;
        void BeginPlayerIdentification();
        void EndPlayerIdentification();
        void CreateSinglePlayerSession();
    }

    public class IdentifiedPlayer
    {
        internal IdentifiedPlayer(PlayerInput input)
        {
            Input = input;
        }

        public PlayerInput Input { get; }
    }

    public class Session
    {
        internal Session(IdentifiedPlayer playerOne)
        {
            PlayerOne = playerOne;
        }

        public IdentifiedPlayer PlayerOne { get; }
    }

    public static class SessionManager
    {
        internal static readonly Dictionary<LogicalPlayerIndex, IdentifiedPlayer> IdentifiedPlayers = new Dictionary<LogicalPlayerIndex, IdentifiedPlayer>();

        public static Session CurrentSession { get; internal set; }

        public static IdentifiedPlayer GetIdentifiedPlayer(LogicalPlayerIndex index)
        {
            return IdentifiedPlayers[index];
        }
    }
}

namespace Indiefreaks.Xna.Sessions.Local
{
    /// <summary>
    /// Players on this machine. While identifying, the first player to press Start logs in as
    /// player one.
    /// </summary>
    public class LocalSessionManager : ISessionManager, IManager
    {
        private bool identifying;

        public LocalSessionManager(SunBurnRoot sunBurn)
        {
        }

        public event EventHandler PlayerLogin;
        public event EventHandler SessionCreated;

        public void BeginPlayerIdentification()
        {
            identifying = true;
        }

        public void EndPlayerIdentification()
        {
            identifying = false;
        }

        public void Update(GameTime gameTime)
        {
            if (!identifying)
                return;
            foreach (var input in Application.Instance.Input.Players)
            {
                if (input.Buttons.Start.IsPressed)
                {
                    SessionManager.IdentifiedPlayers[LogicalPlayerIndex.One] = new IdentifiedPlayer(input);
                    PlayerLogin?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }
        }

        public void CreateSinglePlayerSession()
        {
            SessionManager.CurrentSession = new Session(SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One));
            SessionCreated?.Invoke(this, EventArgs.Empty);
        }
    }
}
