/*
 * Static helpers that turn names into assemblies and read or write public properties by
 * reflection. For a name like {Lib}Calc.Twice, the assembly comes from the braces and GetQualified
 * strips them off; a bare name is looked up in FuncInfo.txt instead. GetAssembly then resolves
 * that assembly name, and GetPrefixName/GetLastName split the qualified name into type and member.
 * The property helpers throw an Exception when the object is null or lacks the public property.
 */
using System;
using System.IO;
using System.Reflection;

namespace BelmeRex.XmlControl
{
	/// <summary>
	/// 表达式引擎用的名称、程序集和属性辅助函数。
	/// 没写 {程序集} 的函数或属性到函数列表文件 FuncInfo.txt 中查它所在的程序集：
	/// 该文件在应用程序基目录（AppDomain.CurrentDomain.BaseDirectory）下，每行 "名称=程序集名"，
	/// 函数名带 "()"（如 "Twice()=MyFuncs" 或 "Calc.Twice()=MyFuncs"），属性不带（如 "Calc.Version=MyFuncs"）；
	/// 名称区分大小写，没有 "=" 的行不算。
	/// </summary>
	public class XmlControl
	{
		public const string FuncInfoFile = "FuncInfo.txt";

		/// <summary>
		/// 程序集名：写成 {程序集}名称 的取花括号里的，否则到 FuncInfo.txt 中查；查不到为 null
		/// </summary>
		public static string GetAssemblyName(string Name)
		{
			if (Name == null) return null;
			Name = Name.Trim();
			if (Name.StartsWith("{"))
			{
				int i = Name.IndexOf('}');
				// A "{" without a "}" gives null rather than falling back to the file, and "{}"
				// gives an empty string.
				if (i < 0) return null;
				return Name.Substring(1, i - 1).Trim();
			}
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FuncInfoFile);
			if (!File.Exists(file)) return null;
			// The file is read again on every call, and the first matching line wins, so a later
			// duplicate is ignored. For Twice() and a line " Twice() = MyFuncs ", both sides are
			// trimmed and MyFuncs is returned.
			foreach (string line in File.ReadAllLines(file))
			{
				int i = line.IndexOf('=');
				// i > 0 also skips lines that start with "=", since they have no name.
				if (i > 0 && line.Substring(0, i).Trim() == Name)
					return line.Substring(i + 1).Trim();
			}
			return null;
		}

		/// <summary>
		/// 按名字取程序集：先找已载入的，再找基目录下的 名字.dll，再按名字载入；找不到为 null
		/// </summary>
		public static Assembly GetAssembly(string AssemblyName)
		{
			if (AssemblyName == null || AssemblyName == "") return null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Compares the simple name case-sensitively, so an assembly that is already loaded
				// is reused instead of loaded again.
				if (a.GetName().Name == AssemblyName) return a;
			}
			try
			{
				string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AssemblyName + ".dll");
				// A DLL in the base directory takes priority over Assembly.Load, and any load
				// failure becomes null.
				if (File.Exists(file)) return Assembly.LoadFrom(file);
				return Assembly.Load(AssemblyName);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// 去掉 {程序集} 前缀后的限定名：{A}B.C -> B.C
		/// </summary>
		public static string GetQualified(string Name)
		{
			if (Name == null) return null;
			Name = Name.Trim();
			// Without a "}", the name comes back trimmed but keeps its "{".
			if (Name.StartsWith("{") && Name.IndexOf('}') > 0)
				Name = Name.Substring(Name.IndexOf('}') + 1).Trim();
			return Name;
		}

		/// <summary>
		/// 限定名最后一个 "." 之前的部分：A.B.C -> A.B；没有 "." 为 null
		/// </summary>
		public static string GetPrefixName(string Name)
		{
			if (Name == null) return null;
			int i = Name.LastIndexOf('.');
			if (i < 0) return null;
			return Name.Substring(0, i);
		}

		/// <summary>
		/// 限定名最后一个 "." 之后的部分：A.B.C -> C
		/// </summary>
		public static string GetLastName(string Name)
		{
			if (Name == null) return null;
			// With no ".", LastIndexOf gives -1 and the whole name is returned:
			// GetLastName("Twice") is "Twice", while GetPrefixName("Twice") is null.
			return Name.Substring(Name.LastIndexOf('.') + 1);
		}

		/// <summary>
		/// 属性在类型中的写法：.NET 属性名首字母大写（text -> Text）
		/// </summary>
		public static string GetPropertyName(string TypeName, string PropertyName)
		{
			if (PropertyName == null || PropertyName == "") return PropertyName;
			// Only the first character changes: "backColor" becomes "BackColor", and "TEXT" stays
			// "TEXT".
			return char.ToUpper(PropertyName[0]) + PropertyName.Substring(1);
		}

		/// <summary>
		/// 取对象的公共属性值
		/// </summary>
		public static object GetPropertyValue(object Obj, string PropertyName)
		{
			return GetPropertyInfo(Obj, PropertyName).GetValue(Obj, null);
		}

		/// <summary>
		/// 设对象的公共属性值（值换成属性的类型），返回设后的属性值
		/// </summary>
		public static object SetProperty(object Obj, string PropertyName, object Value)
		{
			PropertyInfo pi = GetPropertyInfo(Obj, PropertyName);
			Type t = pi.PropertyType;
			// Converts only when the value is not already of the property type. Enums parse from
			// the value's text ("Red" or "2"), and other types go through Convert.ChangeType, so
			// "12" becomes 12 for an int property. null passes through unchanged.
			if (Value != null && !t.IsInstanceOfType(Value))
			{
				if (t.IsEnum)
					Value = Enum.Parse(t, Value.ToString());
				else
					Value = Convert.ChangeType(Value, t);
			}
			pi.SetValue(Obj, Value, null);
			// Reads the value back, so the caller gets what the property holds after its setter
			// ran.
			return pi.GetValue(Obj, null);
		}

		private static PropertyInfo GetPropertyInfo(object Obj, string PropertyName)
		{
			if (Obj == null)
				throw new Exception("对象为空，不能取属性" + PropertyName);
			// The lookup is case-sensitive and public-only: "Text" is found on a TextBox, "text"
			// is not.
			PropertyInfo pi = Obj.GetType().GetProperty(PropertyName);
			if (pi == null)
				throw new Exception(Obj.GetType().Name + "没有公共属性" + PropertyName);
			return pi;
		}
	}

	/// <summary>
	/// 控件的 XML 定义（TableEventStruct 记下事件来自哪个控件定义）
	/// </summary>
	public class XmlControlSchema
	{
	}
}
