/*
 * Runs a startup script line by line. Each non-empty line holds an optional condition and a
 * statement, split at the first colon, and both are evaluated with XFormYaccClass.Parse without a
 * form. The statement runs only when the condition is empty, yields null or converts to true. A
 * failing line shows a warning and makes the result false, but later lines still run. A read
 * failure stops at once and returns false.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BelmeRex.XForm;

namespace BelmeRex.Sys
{
	/// <summary>
	/// 启动加载
	/// </summary>
	public class Init
	{
        /// <summary>
        /// 构造函数
        /// </summary>
		public Init()
		{

		}
        /// <summary>
        /// 加载FLL文件
        /// </summary>
        /// <param name="strFileName">文件名</param>
        /// <returns></returns>
		public bool Load(string strFileName)
		{
			Cursor.Current = Cursors.WaitCursor;
			bool Result = true;
			FileStream file = new FileStream(strFileName,System.IO.FileMode.OpenOrCreate,System.IO.FileAccess.Read);
			StreamReader sr = new StreamReader(file);
			try
			{
				while(true)
				{
					string line = sr.ReadLine();
					if(line == null) break;
					line = line.Trim();
					if(line =="") continue ;
					//将记录的内容分成两段
					string[] SplitResult;
					// Only the first colon splits: 'c:s' gives condition c and statement s, later
					// colons stay in the statement, and a line without a colon is all statement.
					SplitResult = line.Split(new char[]{':'},2);
					if(SplitResult.Length < 1) continue;
					string loadcondstr = null , loadsql = null;
					if(SplitResult.Length > 1)
					{
						loadcondstr = SplitResult[0];
						loadsql = SplitResult[1];
					}
					else
						loadsql = SplitResult[0];
					//加载条件
					bool loadok = true;
					if(loadcondstr != null && loadcondstr.Trim()!="")
					{
						//如果值为false则不执行sql
						try
						{
							object retobj = XFormYaccClass.Parse(loadcondstr);
							// Convert.ToBoolean treats a nonzero number as true and accepts the
							// strings true/false; any other value throws and is reported below as
							// a failed condition.
							if(retobj != null) loadok = Convert.ToBoolean(retobj);
						}
						catch (Exception e)
						{
							Result = false;
							loadok = false;
							if(loadcondstr == null) loadcondstr = "";
							MessageBox.Show("启动加载条件"+loadcondstr+"出错，"+e.Message,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						}
					}
					//如果值为false则不继续加载
					if(loadok && loadsql !=null && loadsql.Trim()!="")
					{
						try
						{
							XFormYaccClass.Parse(loadsql);	
						}
						catch (Exception e)
						{
							Result = false;
							if(loadsql == null) loadsql = "";
							MessageBox.Show("启动加载条目"+loadsql+"出错，"+e.Message,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);						
						}
					}
				}
			}
			catch(Exception e)
			{
				// The per-line catches above handle expression errors, so only reading failures
				// reach here.
				Cursor.Current = Cursors.Default;
				MessageBox.Show("启动加载错误，"+e.Message,"警告",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}
			finally
			{
				sr.Close();
				file.Close();
			}
			Cursor.Current = Cursors.Default;
			return Result;
		}
	}
}
