// Stand-in for the Fyber ads SDK: Fyber, the fluent start-up; requests fail until it is started.
using UnityEngine;

namespace FyberPlugin
{
	public class Fyber
	{
		internal static bool Started;

		private readonly string appId;
		private string securityToken;

		private Fyber(string appId)
		{
			this.appId = appId;
		}

		public static Fyber With(string appId)
		{
			return new Fyber(appId);
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			this.securityToken = securityToken;
			return this;
		}

		public void Start()
		{
			Started = true;
			Debug.Log(string.Format("[Fyber] started, app {0}, token {1}", appId, securityToken));
		}
	}
}
