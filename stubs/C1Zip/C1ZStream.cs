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
	/// Compresses what is written to it into the base stream. As with a real compressor, the compressed
	/// stream is complete only once the writer is closed: Close writes the whole data as one compressed stream,
	/// so a writer that is never closed leaves no readable data.
	/// </summary>
	public class C1ZStreamWriter : Stream
	{
		private Stream baseStream;
		private MemoryStream data = new MemoryStream();

		public C1ZStreamWriter(Stream BaseStream)
		{
			baseStream = BaseStream;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			data.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			baseStream.Flush();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && data != null)
			{
				using (DeflateStream ds = new DeflateStream(baseStream, CompressionMode.Compress, true))
				{
					ds.Write(data.GetBuffer(), 0, (int)data.Length);
				}
				baseStream.Flush();
				data = null;
			}
			base.Dispose(disposing);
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
