// Stand-in for the ComponentOne zip library (C1.C1Zip): a zip file whose entries are added and extracted
// through System.IO.Compression.ZipArchive.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
	public class C1ZipFile
	{
		private string strFileName;
		private C1ZipEntryCollection entries;

		public C1ZipFile()
		{
			entries = new C1ZipEntryCollection(this);
		}

		/// <summary>Creates an empty zip file and opens it.</summary>
		public void Create(string FileName)
		{
			using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
			using (ZipArchive za = new ZipArchive(fs, ZipArchiveMode.Create))
			{
			}
			strFileName = FileName;
		}

		/// <summary>Opens an existing zip file.</summary>
		public void Open(string FileName)
		{
			if (!File.Exists(FileName)) throw new FileNotFoundException("Zip file not found", FileName);
			strFileName = FileName;
		}

		public C1ZipEntryCollection Entries
		{
			get { return entries; }
		}

		internal ZipArchive OpenArchive(ZipArchiveMode Mode)
		{
			if (strFileName == null) throw new InvalidOperationException("No zip file is open");
			FileStream fs = new FileStream(strFileName, FileMode.Open, Mode == ZipArchiveMode.Read ? FileAccess.Read : FileAccess.ReadWrite);
			return new ZipArchive(fs, Mode);
		}
	}

	/// <summary>
	/// Unlike the C1Zip collection, this one has no Count or indexer, so entries can only be listed
	/// by enumeration.
	/// </summary>
	public class C1ZipEntryCollection : IEnumerable
	{
		private C1ZipFile owner;

		internal C1ZipEntryCollection(C1ZipFile Owner)
		{
			owner = Owner;
		}

		/// <summary>Adds each file under its file name, replacing an entry of the same name.</summary>
		public void Add(string[] FileNames)
		{
			using (ZipArchive za = owner.OpenArchive(ZipArchiveMode.Update))
			{
				foreach (string strFile in FileNames)
				{
					string strName = Path.GetFileName(strFile);
					ZipArchiveEntry old = za.GetEntry(strName);
					if (old != null) old.Delete();
					ZipArchiveEntry entry = za.CreateEntry(strName);
					using (Stream dst = entry.Open())
					using (FileStream src = new FileStream(strFile, FileMode.Open, FileAccess.Read))
					{
						src.CopyTo(dst);
					}
				}
			}
		}

		/// <summary>Writes the entry's contents to the file Destination.</summary>
		public void Extract(string EntryName, string Destination)
		{
			using (ZipArchive za = owner.OpenArchive(ZipArchiveMode.Read))
			{
				ZipArchiveEntry entry = za.GetEntry(EntryName);
				if (entry == null) throw new ArgumentException("No entry " + EntryName + " in the zip file");
				using (Stream src = entry.Open())
				using (FileStream dst = new FileStream(Destination, FileMode.Create, FileAccess.Write))
				{
					src.CopyTo(dst);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			using (ZipArchive za = owner.OpenArchive(ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in za.Entries) list.Add(new C1ZipEntry(entry.FullName));
			}
			return list.GetEnumerator();
		}
	}

	/// <summary>
	/// Only the entry's name is kept here, while a C1Zip entry also reports its sizes, date and
	/// other details.
	/// </summary>
	public class C1ZipEntry
	{
		private string strFileName;

		internal C1ZipEntry(string FileName)
		{
			strFileName = FileName;
		}

		public string FileName
		{
			get { return strFileName; }
		}
	}
}
