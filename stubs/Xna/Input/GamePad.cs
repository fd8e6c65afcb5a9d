// Stand-in for part of Microsoft XNA Framework 3.1: gamepads. There is no device: a player's state is
// what the host last gave SetState (unset reads as disconnected), and SetVibration keeps the motor
// speeds for the host to read with GetVibration.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32, LeftStick = 64, RightStick = 128,
        LeftShoulder = 256, RightShoulder = 512, A = 4096, B = 8192, X = 16384, Y = 32768,
        LeftTrigger = 1 << 23, RightTrigger = 1 << 22,
        LeftThumbstickLeft = 1 << 21, LeftThumbstickUp = 1 << 28, LeftThumbstickDown = 1 << 29, LeftThumbstickRight = 1 << 30,
        RightThumbstickLeft = 1 << 27, RightThumbstickUp = 1 << 24, RightThumbstickDown = 1 << 25, RightThumbstickRight = 1 << 26
    }

    public enum GamePadDeadZone { None, IndependentAxes, Circular }

    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 left, Vector2 right) { Left = left; Right = right; }

        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    public struct GamePadTriggers
    {
        public GamePadTriggers(float left, float right) { Left = left; Right = right; }

        public float Left { get; private set; }
        public float Right { get; private set; }
    }

    public struct GamePadState
    {
        readonly Buttons buttons;

        /// <summary>A connected pad with these sticks, triggers and buttons down.</summary>
        public GamePadState(Vector2 leftThumbStick, Vector2 rightThumbStick, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            ThumbSticks = new GamePadThumbSticks(leftThumbStick, rightThumbStick);
            Triggers = new GamePadTriggers(leftTrigger, rightTrigger);
            this.buttons = 0;
            foreach (Buttons button in buttons)
                this.buttons |= button;
            IsConnected = true;
        }

        public bool IsConnected { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }

        public bool IsButtonDown(Buttons button) { return (buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return !IsButtonDown(button); }
    }

    public static class GamePad
    {
        static readonly Dictionary<PlayerIndex, GamePadState> states = new Dictionary<PlayerIndex, GamePadState>();
        static readonly Dictionary<PlayerIndex, Vector2> vibrations = new Dictionary<PlayerIndex, Vector2>();

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState state;
            states.TryGetValue(playerIndex, out state);
            return state;
        }

        /// <summary>The stand-in applies no dead zone.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone) { return GetState(playerIndex); }

        /// <summary>Keeps the speeds; true when the pad is connected.</summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            vibrations[playerIndex] = new Vector2(leftMotor, rightMotor);
            return GetState(playerIndex).IsConnected;
        }

        /// <summary>The state GetState returns from now on for this player (stand-in only).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state) { states[playerIndex] = state; }

        /// <summary>The left and right motor speeds last given to SetVibration (stand-in only).</summary>
        public static Vector2 GetVibration(PlayerIndex playerIndex)
        {
            Vector2 speeds;
            vibrations.TryGetValue(playerIndex, out speeds);
            return speeds;
        }
    }
}
