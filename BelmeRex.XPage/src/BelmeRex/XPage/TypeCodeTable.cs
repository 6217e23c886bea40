class Registry { 
	/// <summary>
	/// Null until assigned; one table shared across all requests.
	/// </summary>
	internal static System.Collections.Hashtable Entries; 
}
