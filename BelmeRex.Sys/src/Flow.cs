/*
 * Runs the rows of a flow definition file's Flow table against a form, evaluating each row's
 * Condition and Action text with XFormYaccClass.Parse. Rows are selected by ExecAfterAcc and Name,
 * and the first Action that yields false ends the run with false; otherwise the last parsed result
 * is returned.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BelmeRex.XForm;

namespace BelmeRex.Sys
{

	/// <summary>
	/// 流程控制
	/// </summary>
	public class Flow
	{
		public Flow()
		{

		}
        
		/// <summary>
		/// 按流程定义文件执行操作
		/// </summary>
		/// <returns>false 退回操作</returns>
		public object FlowControl(XForm.XForm bf,bool ExecAfterAcc,string Name,string FileName)
		{
			bool allowAction = true;
			bool ExecAfter;
			bool CurrentExec;
			object retobj = null;
			Cursor.Current = Cursors.WaitCursor;
			if(Name != null) Name = Name.Trim();
			try
			{
				DataSet flowDs = new DataSet();
				flowDs.ReadXml(FileName,System.Data.XmlReadMode.ReadSchema);
				if(!flowDs.Tables.Contains("Flow"))
				{
					MessageBox.Show("GSPFlowControl.xml文件中不包含表Flow","提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
					Cursor.Current = Cursors.Default;
					return null;
				}
                
				//遍历每一行语句
				foreach(DataRow r in flowDs.Tables["Flow"].Rows)
				{
					// A row with an ExecAfterAcc value runs only when it equals the argument; a
					// null value matches both.
					if(r["ExecAfterAcc"].GetType() != typeof(System.DBNull))
					{
						//责权后处理
						ExecAfter = System.Convert.ToBoolean(r["ExecAfterAcc"]);
						if(ExecAfter != ExecAfterAcc) continue;
					}
					//比较是否相等
					if(r["Name"].GetType() != typeof(System.DBNull) && r["Name"].ToString().Trim() != Name) continue;
					allowAction = false;
					// Select defaults to false, so such rows evaluate their Condition but never
					// their Action.
					if(r["Select"].GetType() != typeof(System.DBNull))  allowAction = System.Convert.ToBoolean(r["Select"]);
					CurrentExec = true;
					if(r["Condition"] != null && r["Condition"].GetType()!= typeof(System.DBNull) && r["Condition"].ToString().Trim()!="")
					{
						string condition = r["Condition"].ToString().Trim();
						retobj = XFormYaccClass.Parse(condition,bf);
						// A null or non-boolean result leaves CurrentExec true.
						if(retobj != null && retobj.GetType() == typeof(System.Boolean)) CurrentExec = System.Convert.ToBoolean(retobj);
					}
					if(CurrentExec)
					{
						if(allowAction)
						{
							if(r["Action"] != null && r["Action"].GetType()!= typeof(System.DBNull) && r["Action"].ToString().Trim()!="")
							{
								string action = r["Action"].ToString().Trim();
								retobj = XFormYaccClass.Parse(action,bf);
								if(retobj != null && retobj.GetType() == typeof(System.Boolean)) 
								{
									ExecAfter = System.Convert.ToBoolean(retobj);
									// Returns a boxed false and stops; true continues with the
									// next row.
									if(!ExecAfter) return false;
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				Cursor.Current = Cursors.Default;				
			}
			// Holds the last value parsed from a Condition or Action, or null if nothing was
			// parsed.
			return retobj;
		}
	}
}
