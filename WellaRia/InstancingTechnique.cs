namespace WellaRia
{
    /// <summary>
    /// How InstancedModelPart.Draw sends its instances; each names a technique of the part's
    /// effect.
    /// </summary>
    public enum InstancingTechnique
    {
        /// <summary>
        /// All instance transforms in one parameter, drawn in one call.
        /// </summary>
        ShaderInstancing,

        /// <summary>
        /// One draw call per instance, each with its own world matrix.
        /// </summary>
        NoInstancing
    }
}
