/*
 * Builds the SOOMLA LevelUp world main_world with five levels. Each level has its own coin score
 * tied to the coin_currency_ID virtual item. The first three levels are open, while level4 and
 * level5 each sit behind a purchasable gate.
 */
using UnityEngine;
using Soomla;
using Soomla.Levelup;
using Soomla.Store;
using Soomla.Profile;
using Soomla.Highway;
using Soomla.CrossPromotionKit;
using System.Security.Cryptography;

public class LevelUpData {

	public LevelUpData() {
	}

	public World CreateInitialWorld(){

		World world = new World ("main_world");

		// The true argument marks a higher score as better.
		Score score1 = new VirtualItemScore("coinScore_level1", "Coin Score", true, "coin_currency_ID");
		Level level1 = new Level("level1");
		level1.AddScore(score1);
		world.AddInnerWorld(level1);

		Score score2 = new VirtualItemScore("coinScore_level2", "Coin Score", true, "coin_currency_ID");
		Level level2 = new Level("level2");
		level2.AddScore(score2);
		world.AddInnerWorld(level2);

		Score score3 = new VirtualItemScore("coinScore_level3", "Coin Score", true, "coin_currency_ID");
		Level level3 = new Level("level3");
		level3.AddScore(score3);
		world.AddInnerWorld(level3);

		// This gate opens once the item level4_gate_1000 is bought. It is passed to the Level
		// constructor, so it guards level4 from creation.
		Gate level4Gate = new PurchasableGate("level4Gate", "level4_gate_1000");
		Score score4 = new VirtualItemScore("coinScore_level4", "Coin Score", true, "coin_currency_ID");
		Level level4 = new Level("level4", level4Gate);
		level4.AddScore(score4);
		world.AddInnerWorld(level4);

		Gate level5Gate = new PurchasableGate("level5Gate", "level5_gate_1000");
		Score score5 = new VirtualItemScore("coinScore_level5", "Coin Score", true, "coin_currency_ID");
		Level level5 = new Level("level5", level5Gate);
		level5.AddScore(score5);
		world.AddInnerWorld(level5);

		// Levels were added in order, so the inner worlds run level1 to level5.
		return world;

	}
}
