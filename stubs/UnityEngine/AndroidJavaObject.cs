// Stand-in for the Unity engine: AndroidJavaObject (the device's activity: back-to-home, the share sheet and the Google Fit bridge).
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal const string Activity = "com.unity3d.player.UnityPlayerActivity";

		internal readonly string className;

		internal AndroidJavaObject(string className)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return (ReturnType)Invoke(methodName, args);
		}

		object Invoke(string methodName, object[] args)
		{
			if (className == Activity)
			{
				switch (methodName)
				{
					case "moveTaskToBack":
						Debug.Log("[Device] moveTaskToBack(" + args[0] + "): the app goes to the background");
						return true;
					case "shareImage":
						// The share sheet: the plugin captures the screen and sends it with the caption (args[0]).
						Debug.Log("[Device] share sheet: screen image, caption \"" + args[0] + "\"");
						SendLater((string)args[1], "ShareImage", "ACTION_SEND,true");
						return null;
					case "googleFitAvailable":
					case "googleFitAuthorized":
						return true;
					case "authenticate":
						SendLater((string)args[0], "DidAuthenticate", HealthValue("access") ?? "authorized");
						return null;
					case "getNumberOfStepsSince":
						SendLater((string)args[1], "StepsForYesterday", HealthValue("steps") ?? "0");
						return null;
					case "getNumberOfMinutesSince":
						SendLater((string)args[1], "MinutesForYesterday", HealthValue("minutes") ?? "0");
						return null;
				}
			}
			throw new MissingMethodException("java.lang.NoSuchMethodError: no method " + methodName + " in " + className);
		}

		// As UnitySendMessage: the answer reaches the named object on a later frame.
		static void SendLater(string objectName, string methodName, string value)
		{
			UnityHost.Post(() =>
			{
				GameObject target = GameObject.Find(objectName);
				if (target == null)
					Debug.LogError("[Device] UnitySendMessage: object " + objectName + " not found");
				else
					target.SendMessage(methodName, value);
			});
		}

		// Steps and workout minutes the user recorded: <save folder>/health.json, {"steps":N,"minutes":N}; an
		// optional "access" is Google Fit's answer to authenticate when the user has since withdrawn the app's
		// access ("unauthorized"). Null when the file or the key is missing.
		static string HealthValue(string key)
		{
			string path = Path.Combine(UnityHost.DataFolder, "health.json");
			if (!File.Exists(path))
				return null;
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
			return doc.RootElement.TryGetProperty(key, out JsonElement v) ? v.ToString() : null;
		}
	}
}
