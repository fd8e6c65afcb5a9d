/*
 * Builds MedalData from three strings followed by six 32-bit trigger counts, read in exactly the
 * order they were written. Reordering either side shifts every later value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

namespace WellaRia
{
    public class MedalReader : ContentTypeReader<MedalData>
    {
        protected override MedalData Read(ContentReader input, MedalData existingInstance)
        {
            MedalData data = new MedalData();

            data.Name = input.ReadString();
            data.Description = input.ReadString();
            data.SpriteLocation = input.ReadString();
            data.KilledTrigger = input.ReadInt32();
            data.AbductedTrigger = input.ReadInt32();
            data.GrenadeTrigger = input.ReadInt32();
            data.ReviveTrigger = input.ReadInt32();
            data.AdvancedKillsTrigger = input.ReadInt32();
            data.ShooterKillsTrigger = input.ReadInt32();

            // Load runs only after every field above is set, and is given the content manager that
            // is running this read.
            data.Load(input.ContentManager);

            return data;
        }
    }
}
