/*
 * Process-wide values in public static fields, so all code shares one copy with no locking.
 * Camera, light matrices and bloom start at their defaults; intensities and light counts start at
 * zero.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    public static class EngineGlobals
    {
        public static Vector3 cameraPosition;
        public static Matrix lightView;
        public static Matrix lightProjection;
        public static float camBackAmount;

        public static BloomComponent bloom;

        //Global Effect variables
        public static float BaseDiffuseIntensity = 0f;
        public static float directionLightIntesity = 0f;
        public static float diffuseIntensity = 0f;
        public static float ambientIntensity = 0f;
        public static float NumOfSpotLights = 0f;
        public static float NumOfPointLights = 0f;

        public static float waterHeight = -100f;
        public static Color waterColor = Color.White;

        public static bool TexturesEnabled = true;



    }
}
