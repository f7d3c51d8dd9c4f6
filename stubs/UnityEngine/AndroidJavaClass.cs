// Stand-in for the Unity engine: AndroidJavaClass (static side of the device: UnityPlayer.currentActivity).
using System;

namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return (FieldType)(object)new AndroidJavaObject(Activity);
			throw new MissingFieldException("java.lang.NoSuchFieldError: no static field " + fieldName + " in " + className);
		}
	}
}
