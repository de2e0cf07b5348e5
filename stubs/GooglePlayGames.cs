// Sign-in stand-in for the Google Play Games plug-in: there is no account on this machine, so
// sign-in answers false, and nothing is loaded or reported.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {

	public class PlayGamesPlatform : ISocialPlatform {
		static readonly PlayGamesPlatform instance = new PlayGamesPlatform ();
		readonly LocalUser user = new LocalUser ();

		public static PlayGamesPlatform Instance { get { return instance; } }

		public static PlayGamesPlatform Activate () {
			Social.Active = instance;
			return instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void LoadAchievements (Action<IAchievement[]> callback) { callback (new IAchievement[0]); }

		public void LoadScores (string leaderboardId, Action<IScore[]> callback) { callback (new IScore[0]); }

		public void ReportProgress (string achievementId, double progress, Action<bool> callback) { callback (false); }

		public void ReportScore (long score, string board, Action<bool> callback) { callback (false); }

		public void ShowLeaderboardUI () { Debug.Log ("Leaderboards: not signed in"); }

		class LocalUser : ILocalUser {
			public string id { get { return string.Empty; } }

			public void Authenticate (Action<bool> callback) { callback (false); }
		}
	}
}

namespace GooglePlayGames.BasicApi { }
