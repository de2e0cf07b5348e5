// Stand-in for the Unity engine's Social API: calls go to Social.Active, the platform that a
// plug-in activated.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {

	public static class Social {
		/// <summary>
		/// This field stays null until something sets it, so these calls throw before then; Unity's
		/// Social.Active supplies a default platform instead.
		/// </summary>
		public static ISocialPlatform Active;

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore (long score, string board, Action<bool> callback) { Active.ReportScore (score, board, callback); }

		public static void ShowLeaderboardUI () { Active.ShowLeaderboardUI (); }
	}
}

namespace UnityEngine.SocialPlatforms {

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore (long score, string board, Action<bool> callback);
		void ShowLeaderboardUI ();
	}

	public interface ILocalUser {
		string id { get; }
		void Authenticate (Action<bool> callback);
	}

	public interface IAchievement {
		string id { get; }
		double percentCompleted { get; }
		bool completed { get; }
		DateTime lastReportedDate { get; }
	}

	public interface IScore {
		string userID { get; }
		string formattedValue { get; }
		DateTime date { get; }
	}
}
