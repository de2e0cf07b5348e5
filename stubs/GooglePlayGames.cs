// Sign-in stand-in for the Google Play Games plug-in: there is no account service here, so a local
// player is signed in unless a test's own call makes sign-in refuse. Reports are printed and
// answered true while signed in; there are no achievements or scores to load.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {

	public class PlayGamesPlatform : ISocialPlatform {
		static readonly PlayGamesPlatform instance = new PlayGamesPlatform ();
		readonly LocalUser user = new LocalUser ();
		readonly List<string> scores = new List<string> ();

		/// <summary>
		/// Sign-in stand-in: false, so the local player is signed in. Only a test's own call sets it.
		/// </summary>
		public static bool RefusesSignIn;

		public static PlayGamesPlatform Instance { get { return instance; } }

		public static PlayGamesPlatform Activate () {
			Social.Active = instance;
			return instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void LoadAchievements (Action<IAchievement[]> callback) { callback (new IAchievement[0]); }

		public void LoadScores (string leaderboardId, Action<IScore[]> callback) { callback (new IScore[0]); }

		public void ReportProgress (string achievementId, double progress, Action<bool> callback) {
			if (user.signedIn) {
				Debug.Log ("Achievement " + achievementId + ": " + progress);
			}
			callback (user.signedIn);
		}

		public void ReportScore (long score, string board, Action<bool> callback) {
			if (user.signedIn) {
				scores.Add ("Score " + score + " on " + board);
				Debug.Log (scores[scores.Count - 1]);
			}
			callback (user.signedIn);
		}

		/// <summary>
		/// Prints the scores reported so far.
		/// </summary>
		public void ShowLeaderboardUI () { Debug.Log (user.signedIn ? "Leaderboards: " + string.Join ("; ", scores) : "Leaderboards: not signed in"); }

		class LocalUser : ILocalUser {
			internal bool signedIn;

			public string id { get { return string.Empty; } }

			public void Authenticate (Action<bool> callback) {
				signedIn = !RefusesSignIn;
				callback (signedIn);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi { }
