/*
 * Holds a time split into milliseconds, seconds, minutes and hours as plain public fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WellaRia {
    public struct Time {
        public int milliseconds, seconds, minutes, hours;

        /// <summary>
        /// Takes its arguments smallest unit first and stores them unchanged, so 1500 milliseconds
        /// stays 1500 and is not carried into seconds.
        /// </summary>
        public Time(int milliseconds, int seconds, int minutes, int hours) {
            this.milliseconds = milliseconds;
            this.seconds = seconds;
            this.minutes = minutes;
            this.hours = hours;
        }
    }
}
