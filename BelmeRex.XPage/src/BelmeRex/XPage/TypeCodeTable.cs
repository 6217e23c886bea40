namespace BelmeRex.XPage
{
	/// <summary>
	/// Type full name -> the type code that BelmeRexYaccClass.TypeConvert switches on.
	/// </summary>
	class TypeCodeTable
	{
		/// <summary>
		/// Null until assigned; one table shared across all requests.
		/// </summary>
		internal static System.Collections.Hashtable Entries;
	}
}
