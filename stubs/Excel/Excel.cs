// Stand-in for Excel automation (namespace Excel): an application holding workbooks of cells; SaveAs writes
// the cells of the active workbook to the file as tab-separated text (one line a row, UTF-8).
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Excel
{
	public enum XlSaveAsAccessMode
	{
	}

	public class ApplicationClass
	{
		private Workbooks workbooks;
		private string strDefaultFilePath = Directory.GetCurrentDirectory();

		public ApplicationClass()
		{
			workbooks = new Workbooks(this);
		}

		public ApplicationClass Application
		{
			get { return this; }
		}

		public Workbooks Workbooks
		{
			get { return workbooks; }
		}

		public Workbook ActiveWorkbook
		{
			get { return workbooks.Active; }
		}

		/// <summary>The cells of the active workbook's sheet.</summary>
		public Range Cells
		{
			get
			{
				if (ActiveWorkbook == null) throw new InvalidOperationException("No workbook is open");
				return ActiveWorkbook.Cells;
			}
		}

		/// <summary>Folder that a file name without a folder is saved in.</summary>
		public string DefaultFilePath
		{
			get { return strDefaultFilePath; }
			set { strDefaultFilePath = value; }
		}

		/// <summary>Closes every workbook without saving.</summary>
		public void Quit()
		{
			workbooks = new Workbooks(this);
		}
	}

	public class Workbooks
	{
		private ApplicationClass app;
		private ArrayList list = new ArrayList();

		internal Workbooks(ApplicationClass App)
		{
			app = App;
		}

		/// <summary>Adds an empty workbook and makes it the active one.</summary>
		public Workbook Add(object Template)
		{
			Workbook wb = new Workbook(app);
			list.Add(wb);
			return wb;
		}

		internal Workbook Active
		{
			get { return list.Count == 0 ? null : (Workbook)list[list.Count - 1]; }
		}
	}

	public class Workbook
	{
		private ApplicationClass app;
		private Range cells = new Range();

		internal Workbook(ApplicationClass App)
		{
			app = App;
		}

		internal Range Cells
		{
			get { return cells; }
		}

		public object FileFormat
		{
			get { return null; }
		}

		public bool ReadOnlyRecommended
		{
			get { return false; }
		}

		public bool CreateBackup
		{
			get { return false; }
		}

		public object ConflictResolution
		{
			get { return null; }
		}

		/// <summary>
		/// Writes the cells to Filename (under the application's DefaultFilePath when it names no folder),
		/// rows 1 to the last row used, columns 1 to the last column used, tab between cells.
		/// The other arguments are accepted and not used.
		/// </summary>
		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
			object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution,
			object AddToMru, object TextCodepage, object TextVisualLayout)
		{
			string strFile = Filename.ToString();
			if (!Path.IsPathRooted(strFile) && app.DefaultFilePath != null && app.DefaultFilePath != "")
				strFile = Path.Combine(app.DefaultFilePath, strFile);
			using (StreamWriter sw = new StreamWriter(strFile, false, Encoding.UTF8))
			{
				for (int row = 1; row <= cells.MaxRow; row++)
				{
					StringBuilder sb = new StringBuilder();
					for (int col = 1; col <= cells.MaxColumn; col++)
					{
						if (col > 1) sb.Append('\t');
						object value = cells[row, col];
						if (value != null) sb.Append(value.ToString());
					}
					sw.WriteLine(sb.ToString());
				}
			}
		}
	}

	/// <summary>A sheet's cells, numbered from 1.</summary>
	public class Range
	{
		private Hashtable values = new Hashtable();
		private int iMaxRow = 0;
		private int iMaxColumn = 0;

		public object this[object Row, object Column]
		{
			get { return values[Key(Row, Column)]; }
			set
			{
				int row = Convert.ToInt32(Row);
				int col = Convert.ToInt32(Column);
				if (row < 1 || col < 1) throw new ArgumentOutOfRangeException("Row", "Cells are numbered from 1");
				values[Key(Row, Column)] = value;
				if (row > iMaxRow) iMaxRow = row;
				if (col > iMaxColumn) iMaxColumn = col;
			}
		}

		private static string Key(object Row, object Column)
		{
			return Convert.ToInt32(Row).ToString() + "," + Convert.ToInt32(Column).ToString();
		}

		internal int MaxRow
		{
			get { return iMaxRow; }
		}

		internal int MaxColumn
		{
			get { return iMaxColumn; }
		}
	}
}
