using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// Provides simple <see cref="Stream"/>" utilities.
	/// </summary>
	public sealed class StreamUtils
	{
		/// <summary>
		/// The class holds only static helpers.
		/// </summary>
		private StreamUtils()
		{
		}
		
		/// <summary>
		///  Read from a <paramref name="stream">stream</paramref> until the
		/// <paramref name="buffer">buffer</paramref> is full
		/// </summary>
		/// <param name="stream">The stream to read data from.</param>
		/// <param name="buffer">The buffer to store the read data into.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="stream">source</paramref> is null.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer">destination</paramref> is null.</exception>
		/// <exception cref="System.IO.EndOfStreamException">End of stream is reached before buffer is full</exception>
		public static void ReadFully(Stream stream, byte[] buffer)
		{
			ReadFully(stream, buffer, 0, buffer.Length);
		}
		
		/// <summary>
		///  Read from a <paramref name="stream">stream</paramref> until the
		/// <paramref name="buffer">buffer</paramref> is full
		/// </summary>
		/// <param name="stream">The stream to read data from.</param>
		/// <param name="buffer">The buffer to store the read data into.</param>
		/// <param name="offset">The offset to start storing data at.</param>
		/// <param name="count">The number of bytes of data to store.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="stream">source</paramref> is null.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer">destination</paramref> is null.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="offset">offset</paramref> is less than zero.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="count">count</paramref> is less than 0.</exception>
		/// <exception cref="System.ArgumentException"><paramref name="offset">offset</paramref> and <paramref name="count">count</paramref> are too big for <paramref name="buffer">buffer</paramref></exception>
		/// <exception cref="System.IO.EndOfStreamException">End of stream is reached before buffer is full</exception>
		public static void ReadFully(Stream stream, byte[] buffer, int offset, int count)
		{
			if (stream == null) 
				throw new ArgumentNullException("stream");
			
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			
			// Offset can equal length when buffer and count are 0.
			if ( (offset < 0) || (offset > buffer.Length) )
				throw new ArgumentOutOfRangeException("offset");
			
			 if ( (count < 0) || ((offset + count) > buffer.Length) )
				throw new ArgumentOutOfRangeException("count");
			
			// Stream.Read may return fewer bytes than asked, so the loop continues until count
			// reaches zero. A return of zero means end of stream. In that case the method throws
			// instead of leaving the buffer part-filled. A count of 0 reads nothing.
			while (count > 0) {
				int readCount = stream.Read(buffer, offset, count);
				if (readCount <= 0) {
					throw new EndOfStreamException();
				}	
				offset += readCount;
				count -= readCount;
			}
		}
		
		/// <summary>
		/// Copy the contents of one <see cref="Stream"/> to another.
		/// </summary>
		/// <param name="source">The stream to source data from.</param>
		/// <param name="destination">The stream to write data to.</param>
		/// <param name="buffer">The buffer to use during copying.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="source">source</paramref> is null.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="destination">destination</paramref> is null.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer">buffer</paramref> is null.</exception>
		/// <exception cref="System.ArgumentException"><paramref name="buffer">buffer</paramref> is is less than 128 bytes in length.</exception>
		public static void Copy(Stream source, Stream destination, byte[] buffer)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			
			if (destination == null)
				throw new ArgumentNullException("destination");
			
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			
			// Ensure a reasonable size of buffer is used without being prohibitive.
			if (buffer.Length < 128)
				throw new ArgumentException("Buffer is too small", "buffer");

			bool copying = true;

			// Copies until Read returns 0. The destination is flushed only at the end, and neither
			// stream is closed.
			while (copying) {
				int bytesRead = source.Read(buffer, 0, buffer.Length);

				if (bytesRead > 0) {
					destination.Write(buffer, 0, bytesRead);
				}
				else {
					destination.Flush();
					copying = false;
				}
			}
		}
	}
}
