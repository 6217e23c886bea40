// Stand-in for the ComponentOne zip library (C1.C1Zip): compressing and decompressing stream wrappers
// on System.IO.Compression.DeflateStream.
using System;
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
	/// <summary>Reads the decompressed data of a stream written by C1ZStreamWriter.</summary>
	public class C1ZStreamReader : DeflateStream
	{
		public C1ZStreamReader(Stream BaseStream) : base(BaseStream, CompressionMode.Decompress, true)
		{
		}
	}

	/// <summary>
	/// Compresses what is written to it into the base stream. Each Flush writes the whole data written so far
	/// as one complete compressed stream from the base stream's starting position, so a flushed but never
	/// closed writer leaves a readable file.
	/// </summary>
	public class C1ZStreamWriter : Stream
	{
		private Stream baseStream;
		private long lStart;
		private MemoryStream data = new MemoryStream();

		public C1ZStreamWriter(Stream BaseStream)
		{
			baseStream = BaseStream;
			lStart = BaseStream.Position;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			data.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			baseStream.Position = lStart;
			using (DeflateStream ds = new DeflateStream(baseStream, CompressionMode.Compress, true))
			{
				ds.Write(data.GetBuffer(), 0, (int)data.Length);
			}
			baseStream.SetLength(baseStream.Position);
			baseStream.Flush();
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { return data.Length; } }
		public override long Position
		{
			get { return data.Length; }
			set { throw new NotSupportedException(); }
		}
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
