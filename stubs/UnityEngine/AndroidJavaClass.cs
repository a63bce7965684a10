// Stand-in for the engine's bridge to Java classes on the phone: calls the static method of that
// name on the class in stubs/Android whose name is the last part of the Java class name; a class or
// method that is not there does nothing and returns the default.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaClass
	{
		Type mType;

		public AndroidJavaClass(string className)
		{
			mType = typeof(AndroidJavaClass).Assembly.GetType("Android." + className.Substring(className.LastIndexOf('.') + 1));
		}

		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			object aResult = Call(methodName, args);
			return aResult is ReturnType ? (ReturnType)aResult : default(ReturnType);
		}

		object Call(string methodName, object[] args)
		{
			MethodInfo aMethod = mType == null ? null : mType.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
			if (aMethod == null || aMethod.GetParameters().Length != args.Length) return null;
			return aMethod.Invoke(null, args);
		}
	}
}
