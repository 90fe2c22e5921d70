using System.Collections.Generic;
namespace AnimRecorder
{
    /// <summary> Writes values in the order ValueLoader reads them back. </summary>
    public interface ValueStorer
    {
        void storeInt( int value );
        void storeString( string value );
        void storeFloatList( List<float> values );
    }
}
