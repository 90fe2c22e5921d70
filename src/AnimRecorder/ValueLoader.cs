using System.Collections.Generic;
namespace AnimRecorder
{
    /// <summary> Reads values in the order ValueStorer wrote them. </summary>
    public interface ValueLoader
    {
        void loadInt( out int value );
        void loadString( out string value );
        void loadFloatList( ref List<float> values );
    }
}
