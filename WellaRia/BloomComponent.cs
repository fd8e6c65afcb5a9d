namespace WellaRia
{
    /// <summary>
    /// The bloom post-process held by EngineGlobals.bloom.
    /// </summary>
    public class BloomComponent
    {
    }
}
