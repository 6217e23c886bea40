/*
 * Holds one column's expression and its cached result: IsComputed stays false and Value null until
 * it is computed, and RelatingTree starts empty.
 */
using System;
using System.Collections;

namespace BelmeRex.XPage
{
	/// <summary>
	/// 数据列表达式：列名、表达式、是否已算出、算出的值，以及算它时用到的列（RelatingTree）
	/// </summary>
	public class DataColumnExpression
	{
		public string ColumnName;
		public string Expression;
		public bool IsComputed = false;
		public object Value = null;
		public ArrayList RelatingTree = new ArrayList();

		public DataColumnExpression(string columnName, string expression)
		{
			ColumnName = columnName;
			Expression = expression;
		}
	}
}
