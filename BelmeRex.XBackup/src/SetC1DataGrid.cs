/*
 * Sets up a C1TrueDBGrid to list backup sets. It clears the grid's columns and adds seven columns
 * bound to backup-set fields, then styles their display columns in the first split. It also fills
 * a display-type field in each backupset row from that row's one-letter type code. The grid passed
 * in is changed in place and returned, and this method does not bind it to ds.
 */
using System;
using System.Drawing;
using System.Data;

namespace BelmeRex.XBackup
{
    public class SetC1DataGrid
    {
        public SetC1DataGrid()
        {

        }
        /// <summary>
        /// Requires ds to hold a table named backupset with Type and MyType columns; if either is
        /// missing, the loop at the end throws, and by then the grid has already been reconfigured.
        /// </summary>
        public C1.Win.C1TrueDBGrid.C1TrueDBGrid SetTrueDBGrid(C1.Win.C1TrueDBGrid.C1TrueDBGrid BaseDataGrid,DataSet ds)
        {
            C1.Win.C1TrueDBGrid.C1DataColumn MyColumnDate = new C1.Win.C1TrueDBGrid.C1DataColumn();
            C1.Win.C1TrueDBGrid.C1DataColumn MyColumnRestore = new C1.Win.C1TrueDBGrid.C1DataColumn();
            C1.Win.C1TrueDBGrid.C1DataColumn MyColumnSize = new C1.Win.C1TrueDBGrid.C1DataColumn();
            C1.Win.C1TrueDBGrid.C1DataColumn MyColumnType = new C1.Win.C1TrueDBGrid.C1DataColumn();
            C1.Win.C1TrueDBGrid.C1DataColumn MyColumnId = new C1.Win.C1TrueDBGrid.C1DataColumn();
            C1.Win.C1TrueDBGrid.C1DataColumn MyColumnRestoreFrom = new C1.Win.C1TrueDBGrid.C1DataColumn();
            C1.Win.C1TrueDBGrid.C1DataColumn MyIsSelected = new C1.Win.C1TrueDBGrid.C1DataColumn();
            // Clearing first means a repeated call rebuilds the same seven columns instead of
            // appending duplicates.
            BaseDataGrid.Columns.Clear();
            BaseDataGrid.Splits[0].HeadingStyle.BackColor = Color.FromArgb(222, 247, 247);
            BaseDataGrid.Splits[0].HeadingStyle.ForeColor = Color.FromArgb(132, 0, 0);
            BaseDataGrid.RowDivider.Color = Color.FromArgb(198, 195, 198);
            // The order of these Add calls sets the column order: the restore checkbox comes
            // first, and the hidden Id and IsSelected columns come last.
            BaseDataGrid.Columns.Add(MyColumnRestore);
            BaseDataGrid.Columns.Add(MyColumnDate);
            BaseDataGrid.Columns.Add(MyColumnSize);
            BaseDataGrid.Columns.Add(MyColumnType);
            BaseDataGrid.Columns.Add(MyColumnId);
            BaseDataGrid.Columns.Add(MyColumnRestoreFrom);
            BaseDataGrid.Columns.Add(MyIsSelected);
            // Each DisplayColumns lookup below uses the text just assigned to Caption as its key,
            // so Caption must be set before the lookup, and a caption and its lookups must change
            // together.
            MyColumnDate.Caption = "备份日期";
            MyColumnDate.DataField = "backup_start_date";
            BaseDataGrid.Splits[0].DisplayColumns["备份日期"].Visible = true;
            BaseDataGrid.Splits[0].DisplayColumns["备份日期"].Locked = true;
            BaseDataGrid.Splits[0].DisplayColumns["备份日期"].Width = 120;
            BaseDataGrid.Splits[0].DisplayColumns["备份日期"].Style.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;
            BaseDataGrid.Splits[0].DisplayColumns["备份日期"].HeadingStyle.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;

            // Unlike every visible column around it, this one is unlocked and can take focus, so
            // the checkbox is the cell users can tick; DefaultValue "0" starts new rows unchecked.
            MyColumnRestore.Caption = "还原";
            MyColumnRestore.DefaultValue = "0";
            MyColumnRestore.DataField = "IsRestore";
            MyColumnRestore.ValueItems.Presentation = C1.Win.C1TrueDBGrid.PresentationEnum.CheckBox;
            BaseDataGrid.Splits[0].DisplayColumns["还原"].Visible = true;
            BaseDataGrid.Splits[0].DisplayColumns["还原"].AllowFocus = true;
            BaseDataGrid.Splits[0].DisplayColumns["还原"].Locked = false;
            BaseDataGrid.Splits[0].DisplayColumns["还原"].Width = 40;
            BaseDataGrid.Splits[0].DisplayColumns["还原"].Style.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;
            BaseDataGrid.Splits[0].DisplayColumns["还原"].HeadingStyle.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;

            MyColumnSize.Caption = "大小";
            MyColumnSize.DataField = "backup_size";
            BaseDataGrid.Splits[0].DisplayColumns["大小"].Visible = true;
            BaseDataGrid.Splits[0].DisplayColumns["大小"].Width = 100;
            BaseDataGrid.Splits[0].DisplayColumns["大小"].Locked = true;
            BaseDataGrid.Splits[0].DisplayColumns["大小"].Style.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;
            BaseDataGrid.Splits[0].DisplayColumns["大小"].HeadingStyle.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;

            // Keeps backup_set_id with each row while hiding it from view.
            MyColumnId.Caption = "Id";
            MyColumnId.DataField = "backup_set_id";
            BaseDataGrid.Splits[0].DisplayColumns["Id"].Visible = false;

            // Shows MyType, which holds the label written by the loop at the end of this method,
            // not the raw type code.
            MyColumnType.Caption = "类型";
            MyColumnType.DataField = "MyType";
            BaseDataGrid.Splits[0].DisplayColumns["类型"].Locked = true;
            BaseDataGrid.Splits[0].DisplayColumns["类型"].Visible = true;
            BaseDataGrid.Splits[0].DisplayColumns["类型"].Width = 80;
            BaseDataGrid.Splits[0].DisplayColumns["类型"].Locked = true;
            BaseDataGrid.Splits[0].DisplayColumns["类型"].Style.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;
            BaseDataGrid.Splits[0].DisplayColumns["类型"].HeadingStyle.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Center;

            MyColumnRestoreFrom.Caption = "还原自";
            MyColumnRestoreFrom.DataField = "physical_device_name";
            BaseDataGrid.Splits[0].DisplayColumns["还原自"].Visible = true;
            BaseDataGrid.Splits[0].DisplayColumns["还原自"].Width = 265;
            BaseDataGrid.Splits[0].DisplayColumns["还原自"].Locked = true;
            BaseDataGrid.Splits[0].DisplayColumns["还原自"].Style.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Near;
            BaseDataGrid.Splits[0].DisplayColumns["还原自"].HeadingStyle.HorizontalAlignment = C1.Win.C1TrueDBGrid.AlignHorzEnum.Near;


            // Hidden and not resizable; it carries the IsSelected field with each row without
            // showing it.
            MyIsSelected.Caption = "IsSelected";
            MyIsSelected.DataField = "IsSelected";
            BaseDataGrid.Splits[0].DisplayColumns["IsSelected"].AllowSizing = false;
            BaseDataGrid.Splits[0].DisplayColumns["IsSelected"].Visible = false;
            BaseDataGrid.BackColor = Color.White;
            BaseDataGrid.EmptyRows = true;
            BaseDataGrid.AllowColSelect = false;

            foreach (DataRow df in ds.Tables["backupset"].Rows)
            {
                switch (df["Type"].ToString())
                {
                    case "D":
                        df["MyType"] = "完全备份";
                        break;
                    case "I":
                        df["MyType"] = "增量备份";
                        break;
                    case "L":
                        df["MyType"] = "日志备份";
                        break;
                }
            }
            // Returns the same grid instance that was passed in.
            return BaseDataGrid;
        }
    }
}
