/*
 * Gives a view of a DataSet's backupset table, filtered and sorted by backup_set_id.
 */
using System.Data;

namespace BelmeRex.XBackup
{
    public class RestoreDataview
    {
        public RestoreDataview()
        {
        }
        public DataView LoadFileDataView(DataSet ds, string strRowfilter)
        {
            DataView dv = new DataView(ds.Tables["backupset"]);
            // An empty filter falls back to rows whose type is D.
            if (strRowfilter != "")
                dv.RowFilter = strRowfilter;
            else
                dv.RowFilter = "type = 'D'";
            dv.Sort = "backup_set_id";
            return dv;
        }

    }
}
