using System;
using System.Collections.Generic;
using System.IO;
namespace AnimRecorder.IO
{
    /// <summary>
    /// Binary file writer: an int as 4 bytes, a string length-prefixed UTF-8, a float list as its
    /// count followed by the floats.
    /// </summary>
    public class FileStorer : ValueStorer, IDisposable
    {
        readonly BinaryWriter writer;
        public FileStorer( string path )
        {
            writer = new BinaryWriter( File.Create( path ) );
        }
        public void storeInt( int value )
        {
            writer.Write( value );
        }
        public void storeString( string value )
        {
            writer.Write( value );
        }
        public void storeFloatList( List<float> values )
        {
            writer.Write( values.Count );
            foreach( var v in values )
            {
                writer.Write( v );
            }
        }
        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
