/*
 * Holds one medal's display text, sprite asset path and integer trigger values. The texture field
 * stays null until Load has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WellaRia
{
    public class MedalData
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string SpriteLocation { get; set; }
        public Texture2D texture;
        public int KilledTrigger { get; set; }
        public int AbductedTrigger { get; set; }
        public int GrenadeTrigger { get; set; }
        public int ReviveTrigger { get; set; }
        public int AdvancedKillsTrigger { get; set; }
        public int ShooterKillsTrigger { get; set; }

        public void Load(ContentManager contentManager)
        {
            // SpriteLocation must be set first, because it is passed as the asset name;
            // ContentManager.Load throws if no asset matches it.
            texture = contentManager.Load<Texture2D>(SpriteLocation);
        }
    }
}
