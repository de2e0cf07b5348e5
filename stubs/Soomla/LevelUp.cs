// Stand-in for the Soomla LevelUp plug-in: worlds, levels with their play times, scores that
// give and take their item, and gates opened by buying their item. Kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;

namespace Soomla.Levelup {

	public class World {
		internal string ID;
		internal Gate Gate;
		readonly List<World> innerWorlds = new List<World> ();
		internal readonly List<Score> Scores = new List<Score> ();

		public World (string id, Gate gate = null) {
			ID = id;
			Gate = gate;
		}

		public void AddInnerWorld (World world) { innerWorlds.Add (world); }

		public void AddScore (Score score) { Scores.Add (score); }

		internal IEnumerable<World> All () { return new[] { this }.Concat (innerWorlds.SelectMany (w => w.All ())); }
	}

	/// <summary>
	/// Play time is scaled game time since Start while playing, and the last play's after End.
	/// </summary>
	public class Level : World {
		bool playing;
		float startTime;
		long lastDuration;

		public Level (string id, Gate gate = null) : base (id, gate) { }

		public void Start () {
			playing = true;
			startTime = Time.time;
		}

		public void End (bool completed) {
			if (!playing) {
				return;
			}
			lastDuration = GetPlayDurationMillis ();
			playing = false;
			if (completed && lastDuration > GetSlowestDurationMillis ()) {
				PlayerPrefs.SetInt ("level.slowest." + ID, (int)lastDuration);
			}
		}

		public long GetPlayDurationMillis () { return playing ? (long)Math.Round ((Time.time - startTime) * 1000) : lastDuration; }

		/// <summary>
		/// The longest completed play, 0 if none.
		/// </summary>
		public long GetSlowestDurationMillis () { return PlayerPrefs.GetInt ("level.slowest." + ID); }
	}

	public abstract class Score {
		internal string ID;

		protected Score (string id) { ID = id; }

		public abstract void Inc (double amount);

		public abstract void Dec (double amount);
	}

	public class VirtualItemScore : Score {
		readonly string associatedItemId;

		public VirtualItemScore (string id, string name, bool higherBetter, string associatedItemId) : base (id) {
			this.associatedItemId = associatedItemId;
		}

		public override void Inc (double amount) { StoreInventory.GiveItem (associatedItemId, (int)amount); }

		public override void Dec (double amount) { StoreInventory.TakeItem (associatedItemId, (int)amount); }
	}

	public abstract class Gate {
		internal string ID;

		protected Gate (string id) { ID = id; }

		public bool IsOpen () { return PlayerPrefs.GetInt ("gate.open." + ID) == 1; }

		public abstract void Open ();

		protected void ForceOpen () {
			PlayerPrefs.SetInt ("gate.open." + ID, 1);
			LevelUpEvents.OnGateOpened (this);
		}
	}

	/// <summary>
	/// Opens once its associated item is bought.
	/// </summary>
	public class PurchasableGate : Gate {
		readonly string associatedItemId;

		public PurchasableGate (string id, string associatedItemId) : base (id) { this.associatedItemId = associatedItemId; }

		public override void Open () {
			int before = StoreInventory.GetItemBalance (associatedItemId);
			StoreInventory.BuyItem (associatedItemId);
			if (StoreInventory.GetItemBalance (associatedItemId) > before) {
				ForceOpen ();
			}
		}
	}

	public static class LevelUpEvents {
		public static Action<Gate> OnGateOpened = delegate { };
	}

	public static class SoomlaLevelUp {
		static World initialWorld = new World ("none");

		public static void Initialize (World world) { initialWorld = world; }

		public static Level GetLevel (string id) { return initialWorld.All ().OfType<Level> ().FirstOrDefault (l => l.ID == id); }

		public static Gate GetGate (string id) { return initialWorld.All ().Select (w => w.Gate).FirstOrDefault (g => g != null && g.ID == id); }

		public static Score GetScore (string id) { return initialWorld.All ().SelectMany (w => w.Scores).FirstOrDefault (s => s.ID == id); }
	}
}
