// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.Local, the sign-in and leaderboard service of the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.SocialPlatforms
{
	// The signed-in user's scores (last reported per leaderboard) and achievements live in <save folder>/social.json.
	// Answers arrive on a later frame, as a service's do.
	public class Local : ISocialPlatform
	{
		readonly LocalUser user = new LocalUser();

		public ILocalUser localUser => user;

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok)
				Update(s => s.scores[board] = score);
			Answer(callback, ok);
		}

		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			IScore[] result = user.authenticated && Read().scores.TryGetValue(leaderboardID, out long v)
				? new IScore[] { new Score { value = v } }
				: new IScore[0];
			Answer(callback, result);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			IAchievement[] result = user.authenticated
				? Read().achievements.Select(a => (IAchievement)new Achievement(this) { id = a.Key, percentCompleted = a.Value }).ToArray()
				: new IAchievement[0];
			Answer(callback, result);
		}

		public void ReportProgress(string id, double progress, Action<bool> callback)
		{
			bool ok = user.authenticated;
			if (ok)
				Update(s => s.achievements[id] = Math.Max(progress, s.achievements.TryGetValue(id, out double p) ? p : 0.0));
			Answer(callback, ok);
		}

		static void Answer<T>(Action<T> callback, T value)
		{
			UnityHost.Post(() => callback?.Invoke(value));
		}

		static string StorePath => Path.Combine(UnityHost.DataFolder, "social.json");

		static Store Read()
		{
			return File.Exists(StorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath)) : new Store();
		}

		static void Update(Action<Store> change)
		{
			Store store = Read();
			change(store);
			File.WriteAllText(StorePath, JsonSerializer.Serialize(store));
		}

		class Store
		{
			public Dictionary<string, long> scores { get; set; } = new Dictionary<string, long>();
			public Dictionary<string, double> achievements { get; set; } = new Dictionary<string, double>();
		}

		class LocalUser : ILocalUser
		{
			string signedInFolder;

			// Signed in on this device (save folder) only.
			public bool authenticated => signedInFolder != null && signedInFolder == UnityHost.DataFolder;

			public string userName
			{
				get
				{
					string device = SystemInfo.deviceUniqueIdentifier;
					return authenticated ? "player_" + device.Substring(0, Math.Min(8, device.Length)) : "";
				}
			}

			public void Authenticate(Action<bool> callback)
			{
				string folder = UnityHost.DataFolder;
				UnityHost.Post(() =>
				{
					signedInFolder = folder;
					Debug.Log("[Social] signed in as " + userName);
					callback?.Invoke(true);
				});
			}
		}

		class Score : IScore
		{
			public long value { get; set; }
		}

		class Achievement : IAchievement
		{
			readonly Local platform;

			public Achievement(Local platform)
			{
				this.platform = platform;
			}

			public string id { get; set; }
			public double percentCompleted { get; set; }

			public void ReportProgress(Action<bool> callback)
			{
				platform.ReportProgress(id, percentCompleted, callback);
			}
		}
	}
}
