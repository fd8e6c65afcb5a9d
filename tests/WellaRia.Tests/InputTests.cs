/*
 * Drives the engine's Input wrapper for player two against a scripted gamepad. Each test sets a
 * pad state with Pad, then advances the engine clock and polls with Frame before checking what
 * Input reports. Step alone moves time without polling, and the hold-time test relies on that to
 * grow hold times between reads. The constructor and Dispose put the pad back to its default,
 * disconnected state, so no test sees buttons, vibration or connection left by another.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace WellaRia.Tests
{
    public class InputTests : EngineTest
    {
        const PlayerIndex Player = PlayerIndex.Two;
        readonly Input input;

        public InputTests()
        {
            // Vibration is zeroed too, because the rumble test reads it back and expects zero
            // until a rumble is accepted.
            GamePad.SetState(Player, default(GamePadState));
            GamePad.SetVibration(Player, 0, 0);
            input = new Input(Player);
        }

        public override void Dispose()
        {
            GamePad.SetState(Player, default(GamePadState));
            base.Dispose();
        }

        static void Pad(params Buttons[] buttons)
        {
            GamePad.SetState(Player, new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
        }

        void Frame(double milliseconds)
        {
            Step(milliseconds);
            input.controllerUpdate();
        }

        [Fact]
        public void ThePadIsPolledAfter60MillisecondsAndItsStickGivesAnAngle()
        {
            Pad(Buttons.A);
            // Forty milliseconds is not yet enough for the pad to be read, so A is not held even
            // though the pad already counts as active; after the second 40 ms, 80 in all, it is.
            Frame(40);
            Assert.True(input.Active);
            Assert.False(input.isButtonHeld(Buttons.A));
            Frame(40);
            Assert.True(input.isButtonHeld(Buttons.A));

            GamePad.SetState(Player, default(GamePadState));
            Frame(70);
            Assert.False(input.Active);
            Assert.False(input.IsPadConnected);

            // The angle is measured from the stick's vertical axis: (3, 0) gives π/2 whatever its
            // length, (-1, 0) gives -π/2, and a zero stick hands back the previous angle it was
            // given.
            Assert.Equal(Math.PI / 2, input.UpdateThumbStickAngle(new Vector2(3, 0), 0), 4);
            Assert.Equal(-Math.PI / 2, input.UpdateThumbStickAngle(new Vector2(-1, 0), 0), 4);
            Assert.Equal(0.3f, input.UpdateThumbStickAngle(Vector2.Zero, 0.3f));
        }

        [Fact]
        public void APressIsReportedOnReleaseUnlessIgnoredThisFrame()
        {
            Pad(Buttons.A);
            Frame(70);
            Assert.False(input.IsButtonPressed(Buttons.A));
            // Records A as down, so the release seen in a later frame counts as a press.
            input.SetPreviousState();

            Pad();
            Frame(70);
            input.IgnoreButton(Buttons.A);
            Assert.False(input.IsButtonPressed(Buttons.A));

            // The ignore covers one frame only; the previous state still holds A down, so the
            // release now counts, until SetPreviousState records A as up.
            Frame(70);
            Assert.True(input.IsButtonPressed(Buttons.A));
            input.SetPreviousState();
            Assert.False(input.IsButtonPressed(Buttons.A));
        }

        [Fact]
        public void AHeldButtonRepeatsEachTimeItsHoldTimeBuildsUp()
        {
            Pad(Buttons.B);
            Frame(70);
            // Step advances time without polling, and the hold time counts from the poll that saw
            // B down: it reads 40 here and 80 next, and at 120 it passes 100, reports held once
            // and restarts at 0.
            Step(40);
            Assert.False(input.isButtonHeld(Buttons.B, 100));
            Assert.Equal(40, input.GetButtonHeldTime(Buttons.B));
            Step(40);
            Assert.False(input.isButtonHeld(Buttons.B, 100));
            Step(40);
            Assert.True(input.isButtonHeld(Buttons.B, 100));
            Assert.Equal(0, input.GetButtonHeldTime(Buttons.B));

            Step(40);
            input.isButtonHeld(Buttons.B, 100);
            input.ResetButtonHeldTime(Buttons.B);
            Assert.Equal(0, input.GetButtonHeldTime(Buttons.B));

            Step(40);
            input.isButtonHeld(Buttons.B, 100);
            Pad();
            Frame(70);
            Assert.False(input.isButtonHeld(Buttons.B, 100));
            Assert.Equal(0, input.GetButtonHeldTime(Buttons.B));
        }

        [Fact]
        public void ARumbleRunsForItsTimeAndRefusesOthersMeanwhile()
        {
            Pad();
            // With the last argument false nothing vibrates. With it true the first rumble runs
            // for 100 ms, and the 1000 ms one is refused while it lasts. After 60 ms it still
            // runs; after 120 ms it has stopped, and a new rumble starts at once.
            input.rumblePad(0.5f, 1f, 100, false);
            Assert.Equal(Vector2.Zero, GamePad.GetVibration(Player));

            input.rumblePad(0.5f, 1f, 100, true);
            input.rumblePad(0.2f, 0.2f, 1000, true);
            Assert.Equal(new Vector2(0.5f, 1f), GamePad.GetVibration(Player));
            Frame(60);
            Assert.Equal(new Vector2(0.5f, 1f), GamePad.GetVibration(Player));
            Frame(60);
            Assert.Equal(Vector2.Zero, GamePad.GetVibration(Player));

            input.rumblePad(0.2f, 0.3f, 100, true);
            Assert.Equal(new Vector2(0.2f, 0.3f), GamePad.GetVibration(Player));
        }
    }
}
