/*
 * Bundles the textures, technique name and flags for specular, diffuse, alpha and normal use that
 * a render pass can read; it has no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WellaRia {
    public class EffectSettings {
        public Texture2D Texture, specularTexture, alphaTexture, normalTexture;
        public string Technique;
        public bool specular, diffuse, alpha, normal;
    }
}
