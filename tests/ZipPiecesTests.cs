/*
 * Tests of SharpZipLib helpers: PkzipClassic key generation, StreamUtils reading and copying from
 * a stream that returns short reads, and path-root removal by WindowsPathUtils.DropPathRoot.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Encryption;
using Xunit;

public class ZipPiecesTests
{
    // The keys for "secret", worked out independently with Python's zlib.crc32 and the same key schedule.
    [Fact]
    public void GenerateKeysGivesTheClassicZipKeys()
    {
        byte[] keys = PkzipClassic.GenerateKeys(Encoding.ASCII.GetBytes("secret"));
        Assert.Equal("69e4a9dd992921965196fcf9", Convert.ToHexString(keys).ToLowerInvariant());
        // An empty password is rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => PkzipClassic.GenerateKeys(new byte[0]));
    }

    // A stream that hands out at most three bytes a read, as network streams do.
    class Trickle : MemoryStream
    {
        public Trickle(byte[] data) : base(data) { }
        /// <summary>
        /// Capping each read at three bytes makes the helpers loop over short reads. Ten bytes take
        /// four reads: 3 + 3 + 3 + 1.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 3)); }
    }

    [Fact]
    public void StreamsAreReadFullyAndCopiedWhole()
    {
        byte[] data = new byte[1000];
        // The fixed seed gives the same data on every run.
        new Random(7).NextBytes(data);
        byte[] buffer = new byte[10];
        StreamUtils.ReadFully(new Trickle(data), buffer);
        Assert.Equal(data[..10], buffer);
        // Four bytes cannot fill the ten-byte buffer, so ReadFully throws.
        Assert.Throws<EndOfStreamException>(() => StreamUtils.ReadFully(new Trickle(new byte[4]), buffer));

        var copy = new MemoryStream();
        StreamUtils.Copy(new Trickle(data), copy, new byte[128]);
        Assert.Equal(data, copy.ToArray());
        // A 128-byte buffer is accepted, while a 127-byte one is rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => StreamUtils.Copy(new Trickle(data), copy, new byte[127]));
    }

    /// <summary>
    /// A UNC server and share, and a drive with or without a backslash, are dropped; a bare server
    /// leaves "" and forward-slash paths pass through unchanged.
    /// </summary>
    [Theory]
    [InlineData(@"\\server\share\dir\file", @"dir\file")]
    [InlineData(@"C:\dir", "dir")]
    [InlineData("C:dir", "dir")]
    [InlineData(@"\\server", "")]
    [InlineData("/x", "/x")]
    [InlineData("dir/file", "dir/file")]
    public void DropPathRootRemovesDriveAndShare(string path, string expected)
    {
        Assert.Equal(expected, WindowsPathUtils.DropPathRoot(path));
    }
}
