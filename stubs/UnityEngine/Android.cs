// Stand-in for the Unity engine: the Java bridge. There is no Java here: calls reach nothing and return default values.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }

		public void CallStatic(string methodName, params object[] args) { }

		/// <summary>
		/// Always default; Unity reads the field.
		/// </summary>
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
