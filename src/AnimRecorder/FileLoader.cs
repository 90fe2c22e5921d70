/*
 * Reads back what FileStorer wrote, consuming bytes in sequence, so calls must follow the store
 * order exactly. BinaryReader's Int32, length-prefixed string and Single reads mirror
 * BinaryWriter's writes. Dispose closes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace AnimRecorder.IO
{
    /// <summary> Reads a file written by FileStorer. </summary>
    public class FileLoader : ValueLoader, IDisposable
    {
        readonly BinaryReader reader;
        public FileLoader( string path )
        {
            reader = new BinaryReader( File.OpenRead( path ) );
        }
        public void loadInt( out int value )
        {
            value = reader.ReadInt32();
        }
        public void loadString( out string value )
        {
            value = reader.ReadString();
        }
        public void loadFloatList( ref List<float> values )
        {
            // The count prefix sizes a new list that replaces the caller's list. A count of 0
            // yields an empty list.
            int count = reader.ReadInt32();
            values = new List<float>( count );
            for( int i = 0; i < count; ++i )
            {
                values.Add( reader.ReadSingle() );
            }
        }
        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
