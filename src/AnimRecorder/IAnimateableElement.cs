namespace AnimRecorder
{
    /// <summary>
    /// One recorded value of an animation: Observe samples it once per recorded frame, ApplyValue
    /// sets it between two samples, Store and Load write and read the samples.
    /// </summary>
    public interface IAnimateableElement
    {
        void Observe();
        void ApplyValue( ApplyContext context );
        void Store( ValueStorer storer );
        void Load( ValueLoader loader, int fileVersion );
    }
}
