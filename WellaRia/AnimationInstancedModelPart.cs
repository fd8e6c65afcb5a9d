namespace WellaRia
{
    /// <summary>
    /// One mesh of an AnimationInstancedModel: its name and shading settings.
    /// </summary>
    public class AnimationInstancedModelPart
    {
        string meshname;
        EffectSettings effectSettings = new EffectSettings();

        public AnimationInstancedModelPart(string meshname)
        {
            this.meshname = meshname;
        }

        public string Meshname
        {
            get { return meshname; }
        }

        public EffectSettings EffectSettings
        {
            get { return effectSettings; }
            set { effectSettings = value; }
        }
    }
}
