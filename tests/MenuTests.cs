/*
 * Drives the help tutorial and the level menu through scene loads, engine steps and the menu's own
 * button methods, then checks on-screen text, which objects are active, scene names and saved
 * PlayerPrefs. Coin balance and prefs set earlier in a test carry over when Menu is called again.
 * So each reload shows whether a change was kept, such as an unlock, a best time or the sound
 * setting.
 */
using Soomla.Levelup;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Fresh {

	[Fact]
	public void TutorialStepsThroughEightHelpsThenOpensMenuForGood () {
		Engine.LoadScene ("help");
		Engine.Step ();
		HelpController help = UnityEngine.Object.FindObjectsOfType<HelpController> ()[0];
		Assert.Equal ("Next", TextOf ("ButtonText"));
		Assert.True (IsActive ("Help1"));
		// Seven presses move from Help1 to Help8, and each press hides the page before it, so only
		// one help page is active at a time.
		for (int shown = 2; shown <= 8; shown++) {
			help.onNextPress ();
			Assert.True (IsActive ("Help" + shown));
			Assert.False (IsActive ("Help" + (shown - 1)));
		}
		Assert.Equal ("Done", TextOf ("ButtonText"));
		Assert.Equal ("Keep the traffic moving before the time runs out!", TextOf ("HelpText"));

		// A ninth press, now labelled Done, leaves for levelMenu and saves help as 1. Loading help
		// again then skips straight to the menu.
		help.onNextPress ();
		Engine.Step ();
		Assert.Equal ("levelMenu", Engine.SceneName);
		Assert.Equal (1, PlayerPrefs.GetInt ("help"));

		Engine.LoadScene ("help");
		Engine.Step ();
		Assert.Equal ("levelMenu", Engine.SceneName);
	}

	[Fact]
	public void MenuStartShowsBalanceLabelsBestTimesLocksSoundAndSignIn () {
		// With sign-in refused, the menu start must store GCActive as 0 rather than leave it unset
		// (-1).
		GooglePlayGames.PlayGamesPlatform.RefusesSignIn = true;
		Menu ();
		StoreInventory.GiveItem ("coin_currency_ID", 120);
		Level played = SoomlaLevelUp.GetLevel ("level2");
		played.Start ();
		// Three engine seconds between Start and a successful End become level 2's best time,
		// 00:00:03. Level 1 was never played, so it shows zeros.
		Engine.Run (3);
		played.End (true);
		// Saved before the second Menu call, so the menu start reads it and shows soundOff with
		// volume 0.
		PlayerPrefs.SetFloat ("audio", 0);
		Menu ();
		Assert.Equal ("120", TextOf ("CoinsText"));
		Assert.Equal ("Choose a level", TextOf ("ChooseLevel"));
		Assert.Equal ("Leaderboard", TextOf ("LeaderBoardText"));
		Assert.Equal ("00:00:00", TextOf ("LevelTimerText1"));
		Assert.Equal ("00:00:03", TextOf ("LevelTimerText2"));
		Assert.True (IsActive ("LockImage4"));
		Assert.False (Find<Button> ("ButtonL4").interactable);
		Assert.False (Find<Button> ("ButtonL5").interactable);
		Assert.False (IsActive ("soundOn"));
		Assert.True (IsActive ("soundOff"));
		Assert.Equal (0, AudioListener.volume);
		Assert.True (IsActive ("AdButton"));
		Assert.False (IsActive ("ConfirmationPanel"));
		Assert.Equal (0, PlayerPrefs.GetInt ("GCActive", -1));
	}

	[Fact]
	public void ChoosingALevelOpensOnlyUnlockedLevelsAndOneToFiveAtAll () {
		for (int level = 1; level <= 3; level++) {
			Menu ();
			Program.Execute ("loadLevel " + level);
			Assert.Equal ("Level" + level, Engine.SceneName);
		}
		Menu ();
		// Each unlock costs 1000, so 2000 coins buy exactly levels 4 and 5 and leave 0.
		StoreInventory.GiveItem ("coin_currency_ID", 2000);
		Program.Execute ("loadLevel 4");
		Assert.Equal ("levelMenu", Engine.SceneName);
		for (int level = 4; level <= 5; level++) {
			Program.Execute ("lockImage" + level);
			Program.Execute ("startPurchase");
		}
		Assert.Equal ("0", TextOf ("CoinsText"));
		for (int level = 4; level <= 5; level++) {
			Menu ();
			Program.Execute ("loadLevel " + level);
			Assert.Equal ("Level" + level, Engine.SceneName);
		}
		// Numbers past 5 stay on levelMenu even after 4 and 5 are unlocked.
		Menu ().loadLevel (9);
		Engine.Step ();
		Assert.Equal ("levelMenu", Engine.SceneName);
		Menu ().loadLevel (6);
		Engine.Step ();
		Assert.Equal ("levelMenu", Engine.SceneName);
	}

	[Fact]
	public void UnlockingLevelFourNeedsThousandCoinsAndStaysOpen () {
		LoadLevels menu = Menu ();
		menu.lockImage4 ();
		Assert.Equal ("Unlock level 4 for 1000 coins?", TextOf ("ConfirmationText"));
		menu.closeDialog ();
		Assert.False (IsActive ("ConfirmationPanel"));

		// 999 is one short of 1000, so the purchase shows a message and level 4 stays locked.
		StoreInventory.GiveItem ("coin_currency_ID", 999);
		menu.lockImage4 ();
		menu.startPurchase ();
		Assert.Equal ("You don't have enough coins.", TextOf ("MessageText"));
		menu.closeMessagePanel ();
		Assert.False (IsActive ("MessagePanel"));
		Assert.False (Find<Button> ("ButtonL4").interactable);

		// 999 plus 1001 gives 2000; the unlock takes 1000 and leaves 1000, opening only level 4.
		StoreInventory.GiveItem ("coin_currency_ID", 1001);
		menu.lockImage4 ();
		menu.startPurchase ();
		Assert.Equal ("1000", TextOf ("CoinsText"));
		Assert.False (IsActive ("LockImage4"));
		Assert.True (Find<Button> ("ButtonL4").interactable);
		Assert.False (Find<Button> ("ButtonL5").interactable);

		// A fresh menu keeps level 4 open, so the unlock is stored, not just shown.
		Menu ();
		Assert.False (IsActive ("LockImage4"));
		Assert.True (Find<Button> ("ButtonL4").interactable);
	}

	[Fact]
	public void BuyingCoinsShowsTheMarketsPricesAndAsksTheMarketWhichAnswersUnpaid () {
		LoadLevels menu = Menu ();
		menu.buy2000Coins ();
		Assert.Equal ("Buy 2000 coins for $ 2?", TextOf ("IAPConfirmationText"));
		menu.closeIAPDialog ();
		Assert.False (IsActive ("IAPConfirmationPanel"));
		menu.buy1000Coins ();
		Assert.Equal ("Buy 1000 coins for $ 1?", TextOf ("IAPConfirmationText"));
		menu.startIAP ();
		Assert.False (IsActive ("IAPConfirmationPanel"));
		Assert.Equal (0, StoreInventory.GetItemBalance ("coin_currency_ID"));

		// Before this line startIAP closes the panel but adds nothing. Once the market pays, 1000
		// plus 2000 gives coins_purchased 3000.
		SoomlaStore.MarketPays = true;
		menu.buy1000Coins ();
		menu.startIAP ();
		Assert.Equal ("1000", TextOf ("CoinsText"));
		Assert.Equal (1000, PlayerPrefs.GetInt ("coins_purchased"));
		menu.buy2000Coins ();
		menu.startIAP ();
		Assert.Equal (3000, PlayerPrefs.GetInt ("coins_purchased"));

		// Spending 1000 on level 5 lowers coins_purchased from 3000 to 2000, matching the balance.
		menu.lockImage5 ();
		menu.startPurchase ();
		Assert.Equal (2000, PlayerPrefs.GetInt ("coins_purchased"));
		Assert.Equal ("2000", TextOf ("CoinsText"));
	}

	[Fact]
	public void WatchingAnAdGivesFiftyCoins () {
		// The call adds 50 coins to an empty balance.
		Menu ().launchAdFor20Coins ();
		Assert.Equal ("50", TextOf ("CoinsText"));
	}

	[Fact]
	public void ToggleSoundSwitchesIconsAndSavesTheChoice () {
		LoadLevels menu = Menu ();
		// The first toggle saves 0 and the second saves 1, and the icons follow each saved value.
		menu.toggleSound ();
		Assert.Equal (0, PlayerPrefs.GetFloat ("audio", 1));
		Assert.True (IsActive ("soundOff"));
		Assert.False (IsActive ("soundOn"));
		menu.toggleSound ();
		Assert.Equal (1, PlayerPrefs.GetFloat ("audio", 0));
		Assert.True (IsActive ("soundOn"));
		Assert.False (IsActive ("soundOff"));
	}

	[Fact]
	public void LeaderboardWebsiteAndBackKey () {
		LoadLevels menu = Menu ();
		// Output from both calls is captured together, and the website call prints an OpenURL
		// line.
		string printed = Printed (() => {
			menu.showLeaderboard ();
			menu.launchWebsite ();
		});
		Assert.Contains ("OpenURL http://studio.example/traffic-game", printed);
		Assert.False (Engine.QuitCalled);
		// Quit is requested only after Escape is pressed, not by the leaderboard or website calls.
		Engine.Press (KeyCode.Escape);
		Assert.True (Engine.QuitCalled);
	}
}
