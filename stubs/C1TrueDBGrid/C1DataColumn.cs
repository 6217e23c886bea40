// Stand-in for the ComponentOne true DB grid's columns, splits and styles: each C1DataColumn owns
// the DataGridView column that shows its DataField under its Caption.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1TrueDBGrid
{
    public class C1DataColumn
    {
        internal C1TrueDBGrid Grid;
        internal DataGridViewColumn Column = new DataGridViewTextBoxColumn();
        private ValueItems valueItems;
        public object DefaultValue;
        public string FooterText;

        public C1DataColumn()
        {
            valueItems = new ValueItems(this);
        }

        public string Caption
        {
            get { return Column.HeaderText; }
            set { Column.HeaderText = value; }
        }

        public string DataField
        {
            get { return Column.DataPropertyName; }
            set { Column.DataPropertyName = value; Column.Name = value; }
        }

        public ValueItems ValueItems { get { return valueItems; } }

        public object CellValue(int row)
        {
            return Grid.Rows[row].Cells[Column.Index].Value;
        }

        public string CellText(int row)
        {
            return Convert.ToString(CellValue(row));
        }

        /// <summary>The value in the grid's current row.</summary>
        public object Value
        {
            set { Grid.Rows[Grid.Row].Cells[Column.Index].Value = value; }
        }

        // Check box presentation swaps in a check box column that keeps the settings made so far.
        internal void SetPresentation(PresentationEnum value)
        {
            DataGridViewColumn c = value == PresentationEnum.CheckBox ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
            c.HeaderText = Column.HeaderText;
            c.DataPropertyName = Column.DataPropertyName;
            c.Name = Column.Name;
            c.Visible = Column.Visible;
            c.Width = Column.Width;
            c.ReadOnly = Column.ReadOnly;
            if (Grid != null)
            {
                int i = Column.Index;
                ((DataGridView)Grid).Columns.RemoveAt(i);
                ((DataGridView)Grid).Columns.Insert(i, c);
            }
            Column = c;
        }
    }

    public class ValueItems
    {
        private C1DataColumn owner;

        internal ValueItems(C1DataColumn owner) { this.owner = owner; }

        public PresentationEnum Presentation
        {
            set { owner.SetPresentation(value); }
        }
    }

    public class C1DataColumnCollection
    {
        private C1TrueDBGrid grid;
        private ArrayList list = new ArrayList();

        internal C1DataColumnCollection(C1TrueDBGrid grid) { this.grid = grid; }

        public int Count { get { return list.Count; } }

        public C1DataColumn this[int index] { get { return (C1DataColumn)list[index]; } }

        /// <summary>A column by its caption, else by its data field.</summary>
        public C1DataColumn this[string name]
        {
            get
            {
                foreach (C1DataColumn c in list)
                    if (c.Caption == name) return c;
                foreach (C1DataColumn c in list)
                    if (c.DataField == name) return c;
                throw new ArgumentException("No column " + name);
            }
        }

        public int Add(C1DataColumn column)
        {
            column.Grid = grid;
            ((DataGridView)grid).Columns.Add(column.Column);
            return list.Add(column);
        }

        public void Clear()
        {
            list.Clear();
            ((DataGridView)grid).Columns.Clear();
        }
    }

    public class Split
    {
        private C1TrueDBGrid grid;
        private Style headingStyle;

        internal Split(C1TrueDBGrid grid)
        {
            this.grid = grid;
            headingStyle = new Style(grid.ColumnHeadersDefaultCellStyle);
        }

        public Style HeadingStyle { get { return headingStyle; } }
        public C1DisplayColumnCollection DisplayColumns { get { return new C1DisplayColumnCollection(grid.Columns); } }
        public DataGridViewRowCollection Rows { get { return ((DataGridView)grid).Rows; } }
    }

    public class SplitCollection
    {
        private Split split;
        internal SplitCollection(Split split) { this.split = split; }
        /// <summary>
        /// Only split 0 exists in this stub and any other index throws, whereas the real
        /// C1TrueDBGrid can hold several splits.
        /// </summary>
        public Split this[int index] { get { if (index != 0) throw new IndexOutOfRangeException(); return split; } }
    }

    public class C1DisplayColumnCollection
    {
        private C1DataColumnCollection columns;
        internal C1DisplayColumnCollection(C1DataColumnCollection columns) { this.columns = columns; }
        public C1DisplayColumn this[int index] { get { return new C1DisplayColumn(columns[index]); } }
        public C1DisplayColumn this[string name] { get { return new C1DisplayColumn(columns[name]); } }
    }

    /// <summary>How a column shows: the DataGridView column's visibility, width and read-only state.</summary>
    public class C1DisplayColumn
    {
        private C1DataColumn column;
        internal C1DisplayColumn(C1DataColumn column) { this.column = column; }

        private DataGridViewColumn Col { get { return column.Column; } }
        public bool Visible { get { return Col.Visible; } set { Col.Visible = value; } }
        public int Width { set { Col.Width = value; } }
        public bool Locked { set { Col.ReadOnly = value; } }
        /// <summary>
        /// AllowFocus is only stored here and changes nothing, whereas in the real grid false keeps
        /// the column from taking focus.
        /// </summary>
        public bool AllowFocus;
        public bool AllowSizing
        {
            set { Col.Resizable = value ? DataGridViewTriState.True : DataGridViewTriState.False; }
        }
        public Style Style { get { return new Style(Col.DefaultCellStyle); } }
        public Style HeadingStyle { get { return new Style(Col.HeaderCell.Style); } }
    }

    /// <summary>Colours and alignment, written into the DataGridView cell style it wraps.</summary>
    public class Style
    {
        private DataGridViewCellStyle style;
        internal Style(DataGridViewCellStyle style) { this.style = style; }

        public Color BackColor { get { return style.BackColor; } set { style.BackColor = value; } }
        public Color ForeColor { get { return style.ForeColor; } set { style.ForeColor = value; } }

        public AlignHorzEnum HorizontalAlignment
        {
            set
            {
                switch (value)
                {
                    case AlignHorzEnum.Near: style.Alignment = DataGridViewContentAlignment.MiddleLeft; break;
                    case AlignHorzEnum.Center: style.Alignment = DataGridViewContentAlignment.MiddleCenter; break;
                    case AlignHorzEnum.Far: style.Alignment = DataGridViewContentAlignment.MiddleRight; break;
                    default: style.Alignment = DataGridViewContentAlignment.NotSet; break;
                }
            }
        }
    }
}
