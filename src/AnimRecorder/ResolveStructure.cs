namespace AnimRecorder
{
    /// <summary> Rebuilds the element recorded under a name while loading; null if there is none. </summary>
    public interface ResolveStructure
    {
        IAnimateableElement generateElement( string name );
    }
}
