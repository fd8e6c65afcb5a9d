/*
 * Tracks one gamepad for a fixed player index. controllerUpdate is meant to run once per frame: it
 * adds up game time, refreshes currentState at most every 60 ms, drives timed vibration, records
 * whether the pad is connected and clears the per-frame ignore list. Button queries compare
 * currentState against prevState, and prevState changes only when SetPreviousState is called, so a
 * press shows only while the two states differ. Held-time tracking keeps a millisecond counter per
 * button in buttonHeldTimes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace WellaRia
{
    public class Input
    {
		GamePadState prevState;
		
		/// <summary>
		/// Public field that is also exposed through CurrentState, so an outside write replaces the
		/// polled state until the next 60 ms refresh.
		/// </summary>
		public GamePadState currentState;

        private Boolean padActive;

        public GamePadState PreviousState
        {
            get { return prevState; }
        }

        private PlayerIndex playerNum = PlayerIndex.One;

        private bool assigned = false;

        public bool Assigned
        {
            get { return assigned; }
            set { assigned = value; }
        }

        /// <summary>
        /// Accumulates elapsed game time between gamepad polls and is reset to zero after each
        /// poll.
        /// </summary>
        private TimeSpan time = new TimeSpan();

        /// <summary>
        /// While rumble is set, timeRumbling counts milliseconds against timeToRumble, and
        /// rumbleLeft and rumbleRight hold the motor strengths that are re-sent each frame.
        /// </summary>
        private bool rumble;
        private float timeToRumble;
        private float timeRumbling;
        private float rumbleLeft;
        private float rumbleRight;

        /// <summary>
        /// Cleared at the end of every controllerUpdate, so an ignored button is suppressed only
        /// for the rest of the current frame.
        /// </summary>
        private List<Buttons> ignoreButtons = new List<Buttons>();

        public Input(PlayerIndex num)
        {
            playerNum = num;
            this.Active = false;
            time = new TimeSpan();
            // init can fill buttonHeldTimes even though that field is declared further down,
            // because field initializers run before the constructor body.
            init();

        }

        public GamePadState GetPlayersGamePadState()
        {
            // Reads with a circular dead zone, unlike the throttled poll in controllerUpdate,
            // which uses the default dead zone.
            return GamePad.GetState(playerNum, GamePadDeadZone.Circular);
        }

        private void init()
        {
            // Only these 24 buttons get counters; passing any other Buttons value to the held-time
            // methods makes the dictionary indexer throw KeyNotFoundException.
            buttonHeldTimes.Add((Int32)Buttons.A, 0);
            buttonHeldTimes.Add((Int32)Buttons.B, 0);
            buttonHeldTimes.Add((Int32)Buttons.Back, 0);
            buttonHeldTimes.Add((Int32)Buttons.DPadDown, 0);
            buttonHeldTimes.Add((Int32)Buttons.DPadLeft, 0);
            buttonHeldTimes.Add((Int32)Buttons.DPadRight, 0);
            buttonHeldTimes.Add((Int32)Buttons.DPadUp, 0);
            buttonHeldTimes.Add((Int32)Buttons.LeftShoulder, 0);
            buttonHeldTimes.Add((Int32)Buttons.LeftStick, 0);
            buttonHeldTimes.Add((Int32)Buttons.LeftThumbstickDown, 0);
            buttonHeldTimes.Add((Int32)Buttons.LeftThumbstickLeft, 0);
            buttonHeldTimes.Add((Int32)Buttons.LeftThumbstickRight, 0);
            buttonHeldTimes.Add((Int32)Buttons.LeftThumbstickUp, 0);
            buttonHeldTimes.Add((Int32)Buttons.LeftTrigger, 0);
            buttonHeldTimes.Add((Int32)Buttons.RightShoulder, 0);
            buttonHeldTimes.Add((Int32)Buttons.RightStick, 0);
            buttonHeldTimes.Add((Int32)Buttons.RightThumbstickDown, 0);
            buttonHeldTimes.Add((Int32)Buttons.RightThumbstickLeft, 0);
            buttonHeldTimes.Add((Int32)Buttons.RightThumbstickRight, 0);
            buttonHeldTimes.Add((Int32)Buttons.RightThumbstickUp, 0);
            buttonHeldTimes.Add((Int32)Buttons.RightTrigger, 0);
            buttonHeldTimes.Add((Int32)Buttons.Start, 0);
            buttonHeldTimes.Add((Int32)Buttons.X, 0);
            buttonHeldTimes.Add((Int32)Buttons.Y, 0);

            // currentState still holds its default value here, so prevState starts with no buttons
            // down.
            SetPreviousState();

        }
        public void controllerUpdate()
        {
            time += EngineResources.gameTime.ElapsedGameTime;
            // With 16 ms frames the time adds up to 16, 32, 48 and 64 ms, so the state refreshes
            // every fourth frame; between refreshes currentState does not change.
            if (time.TotalMilliseconds > 60)
            {
                currentState = GamePad.GetState(playerNum);
                time = TimeSpan.Zero;
            }
            UpdateRumble();

            // Connection status is read every frame, apart from the throttled state poll.
            Active = GamePad.GetState(playerNum).IsConnected;
            ignoreButtons.Clear();

        }

        private void UpdateRumble()
        {
            // An active rumble runs until timeRumbling reaches timeToRumble, then the motors are
            // zeroed and the timer is cleared.
            if (rumble)
            {

                timeRumbling += EngineResources.gameTime.ElapsedGameTime.Milliseconds;
                if (timeRumbling >= timeToRumble)
                {
                    rumble = false;
                    rumbleLeft = 0;
                    rumbleRight = 0;
                    GamePad.SetVibration(playerNum, rumbleLeft, rumbleRight);
                    timeRumbling = 0;
                }
            }
            else
            {
                // With no rumble pending, both motors are set to zero on every update.
                rumbleLeft = 0;
                rumbleRight = 0;
                GamePad.SetVibration(playerNum, rumbleLeft, rumbleRight);
                timeRumbling = 0;
            }
            // An active rumble re-sends its strengths each frame, so the vibration holds until it
            // times out.
            if (rumble)
            {
                GamePad.SetVibration(playerNum, rumbleLeft, rumbleRight);
            }
        }

        /// <summary>
        /// Returns the stick direction as an angle in radians from straight up (+Y), positive to
        /// the right: (0,1) gives 0, (1,0) gives about 1.571 and (-1,0) gives about -1.571. A
        /// centred stick fails every comparison below, so the angle passed in comes back unchanged.
        /// </summary>
        public float UpdateThumbStickAngle(Vector2 stick, float angle)
        {
            stick.Normalize();
            if (stick.X < 0 || stick.X > 0 || stick.Y < 0 || stick.Y > 0)
            {
                angle = (float)Math.Acos(stick.Y);
                if (stick.X < 0)
                    angle = -angle;
            }
            return angle;

        }
        public Boolean IsButtonPressed(Buttons btn)
        {
            if (ignoreButtons.Contains(btn))
            {
                return false;
            }
            // Reports the release edge: the button must be up now and down in prevState.
            if (currentState.IsButtonUp(btn) && prevState.IsButtonDown(btn))
            {
                return true;
            }
            return false;
        }

        private Dictionary<Int32, float> buttonHeldTimes = new Dictionary<Int32, float>();

        //returns true each time the button has been held down for the given time, then starts counting again
        public bool isButtonHeld(Buttons gamePadButtons, float time)
        {
            if (currentState.IsButtonDown(gamePadButtons))
            {
                buttonHeldTimes[(Int32)gamePadButtons] += EngineResources.gameTime.ElapsedGameTime.Milliseconds;
            }
            else
            {
                buttonHeldTimes[(Int32)gamePadButtons] = 0f;
            }
            // For example, with time 500 and 16 ms frames, the 32nd call reaches 512 ms, returns
            // true and restarts from zero. The counter advances on every call, so calling it twice
            // in one frame counts that frame twice.
            if (buttonHeldTimes[(Int32)gamePadButtons] >= time)
            {
                buttonHeldTimes[(Int32)gamePadButtons] = 0f;
                return true;
            }
            return false;
        }

        public float GetButtonHeldTime(Buttons gamePadButtons)
        {
            return buttonHeldTimes[(Int32)gamePadButtons];
        }

        public void ResetButtonHeldTime(Buttons gamePadButtons)
        {
            buttonHeldTimes[(Int32)gamePadButtons] = 0f;
        }

        public bool isButtonHeld(Buttons gamePadButtons)
        {

            // A plain down test on the current state that neither reads nor changes the held-time
            // counters.
            if (currentState.IsButtonDown(gamePadButtons))
            {
                return true;
            }
            return false;

        }

        

        /// <summary>
        /// Sets the previous state to the current. 
        /// </summary>
        public void SetPreviousState()
        {
            prevState = currentState;

        }

        public void IgnoreButton(Buttons btn)
        {
            // Duplicate requests are ignored, so each button appears in the list at most once.
            if (!ignoreButtons.Contains(btn))
            {
                ignoreButtons.Add(btn);
            }
        }

        public void SetPreviousState(GamePadState state)
        {
            // Lets a caller set prevState to any state, for example to control which releases
            // IsButtonPressed reports.
            prevState = state;
        }

        public void rumblePad(float amountLeft, float amountRight, float timeToRumble, bool rumbleAllowed)
        {
            // A request is dropped when rumble is disallowed or when a rumble is already running,
            // so a new call never replaces or extends the current one; timeToRumble is in
            // milliseconds.
            if (!rumbleAllowed)
            {
                return;
            }


            if (!rumble)
            {
                GamePad.SetVibration(playerNum, amountLeft, amountRight);
                rumble = true;
                rumbleLeft = amountLeft;
                rumbleRight = amountRight;
                this.timeToRumble = timeToRumble;
            }
        }

        public GamePadState CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }

        public GamePadTriggers Triggers
        {
            get { return currentState.Triggers; }
        }

        public GamePadThumbSticks ThumbSticks
        {
            get { return currentState.ThumbSticks; }
        }

        public Boolean IsPadConnected
        {
            // Queries the live pad on each access rather than using the throttled currentState.
            get { return GamePad.GetState(playerNum).IsConnected; }
        }

        public Boolean Active
        {
            get { return padActive; }
            set { padActive = value; }
        }

        public PlayerIndex GetPlayerIndex()
        {
            return playerNum;
        }
    }
}
