/*
 * Drives the level-select screen. Start wires store and gate events, initializes the Soomla store
 * and level world, localizes the labels, fills the per-level timer texts, hides the dialog panels,
 * then signs in to Google Play Games. Buttons call public methods that open a confirmation panel
 * and store the choice in selectedLevel, selectedCoins or selectedProductID. The matching OK
 * handler (startPurchase or startIAP) reads that stored choice, so the launch method must run
 * first. Store callbacks keep the coin label, the prices in marketPrice and the coins_purchased
 * PlayerPrefs counter current. onGateOpened refreshes the lock images after a gate opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Soomla.Store;
using Soomla.Highway;
using Soomla.Levelup;
using SmartLocalization;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine.Advertisements;

public class LoadLevels : MonoBehaviour {
	
	private Text coinsText;
	private Text iapConfirmationText;
	private Text confirmationText;
	private Text messageText;
	private Text chooseLevelText;
	private Text IAP1000Text;
	private Text IAP2000Text;
	private Text adText;
	private Text confirmOKText;
	private Text confirmCancelText;
	private Text messageOKText;
	private Text IAPOKText;
	private Text IAPCancelText;
	private Text leaderboardText;
	private Text level1TimerText;
	private Text level2TimerText;
	private Text level3TimerText;
	private Text level4TimerText;
	private Text level5TimerText;
	private Text sheriffOKText;
	private Text sheriffMsgText;
	private Text level1RankText;
	private Text level2RankText;
	private Text level3RankText;
	private Text level4RankText;
	private Text level5RankText;
	
	public GameObject[] sheriffBadges;	
	/// <summary>
	/// soundOn and soundOff are assigned in the Inspector; setSoundText keeps exactly one of them
	/// active.
	/// </summary>
	public GameObject soundOn;
	public GameObject soundOff;
	
	private AudioSource soundOnClip;
	private LanguageManager languageManager;
	
	private GameObject iapConfirmationPanel;
	private GameObject confirmationPanel;
	private GameObject messagePanel;
	private GameObject sheriffPanel;
	
	/// <summary>
	/// selectedLevel and selectedCoins are written by the lockImage methods and read back by
	/// startPurchase when the player confirms.
	/// </summary>
	private int selectedLevel;
	private int selectedCoins;
	/// <summary>
	/// Store item ID remembered by launchIAPDialog and bought by startIAP.
	/// </summary>
	private string selectedProductID;
		
	/// <summary>
	/// Display prices: index 0 is used for the 1000-coin pack and index 1 for every other amount.
	/// onMarketItemsRefreshFinished overwrites both with market prices.
	/// </summary>
	string[] marketPrice = {"0.99 $", "1.99 $"};
	
	/// <summary>
	/// Comma-separated level numbers built by addGainedSheriff and addLostSheriff; showSheriffPanel
	/// picks its message from which of the two is empty.
	/// </summary>
	string gained = string.Empty;
	string lost = string.Empty;
	
	/// <summary>
	/// Set once resetLockImages finds level 4 or 5 open, or once onGateOpened runs; onGateOpened
	/// uses it to pick which achievement to report.
	/// </summary>
	bool isOneLevelUnlocked;
	int sheriffCount;
		
	/// <summary>
	/// Handlers are subscribed before SoomlaStore and SoomlaLevelUp are initialized, so events
	/// raised during initialization already reach them. The level world must exist before the
	/// GetLevel and GetGate calls further down.
	/// </summary>
	void Start( ) {
		SoomlaHighway.Initialize( );
		StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
		StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
		LevelUpEvents.OnGateOpened += onGateOpened;
		StoreEvents.OnItemPurchased += onItemPurchased;
		SoomlaStore.Initialize( new StoreAssets( ) );
		SoomlaLevelUp.Initialize( new LevelUpData( ).CreateInitialWorld( ) );
				
		languageManager = LanguageManager.Instance;
		// Switches localization to the device language before any GetTextValue call below.
		SmartCultureInfo systemLanguage = languageManager.GetSupportedSystemLanguage ();
		languageManager.ChangeLanguage( systemLanguage );
		
		coinsText = GameObject.Find( "CoinsText" ).GetComponent<Text>( );
		// The balance is shown as a plain integer string; onCurrencyBalanceChanged keeps it
		// current afterwards.
		coinsText.text = StoreInventory.GetItemBalance ("coin_currency_ID") + string.Empty ;
		
		confirmationText = GameObject.Find ("ConfirmationText").GetComponent<Text>( );
		iapConfirmationText = GameObject.Find ("IAPConfirmationText").GetComponent<Text>( );
		messageText = GameObject.Find ("MessageText").GetComponent<Text>( );
		
		// The audio pref defaults to 1 (sound on) when never saved; the same value drives both the
		// icons and the global volume.
		setSoundText (PlayerPrefs.GetFloat ("audio", 1));
		AudioListener.volume = PlayerPrefs.GetFloat ("audio", 1);
		
		chooseLevelText = GameObject.Find ("ChooseLevel").GetComponent<Text>( );
		chooseLevelText.text = languageManager.GetTextValue("Level.Choose");
		
		IAP1000Text = GameObject.Find ("IAP1000Text").GetComponent<Text>( );
		IAP1000Text.text = languageManager.GetTextValue("IAP.1000.Coins");
		
		IAP2000Text = GameObject.Find ("IAP2000Text").GetComponent<Text>( );
		IAP2000Text.text = languageManager.GetTextValue("IAP.2000.Coins");
		
		adText = GameObject.Find ("AdText").GetComponent<Text>( );
		adText.text = languageManager.GetTextValue("Level.Ad");
		
		confirmOKText = GameObject.Find ("ConfirmOKText").GetComponent<Text>( );
		confirmOKText.text = languageManager.GetTextValue("Level.OK");
		
		confirmCancelText = GameObject.Find ("ConfirmCancelText").GetComponent<Text>( );
		confirmCancelText.text = languageManager.GetTextValue("Level.Cancel");

		messageOKText = GameObject.Find ("MessageOKText").GetComponent<Text>( );
		messageOKText.text = languageManager.GetTextValue("Level.OK");
		
		IAPOKText = GameObject.Find ("IAPOKText").GetComponent<Text>( );
		IAPOKText.text = languageManager.GetTextValue("Level.OK");
		
		IAPCancelText = GameObject.Find ("IAPCancelText").GetComponent<Text>( );
		IAPCancelText.text = languageManager.GetTextValue("Level.Cancel");
		
		leaderboardText = GameObject.Find ("LeaderBoardText").GetComponent<Text>( );
		leaderboardText.text = languageManager.GetTextValue("Level.Show.Leaderboard");
		
		sheriffOKText = GameObject.Find ("SheriffOKText").GetComponent<Text>( );
		sheriffOKText.text = languageManager.GetTextValue("Level.OK");
		
		sheriffMsgText = GameObject.Find ("SheriffText").GetComponent<Text>( );
				
		level1TimerText = GameObject.Find ("LevelTimerText1").GetComponent<Text>( );
		level2TimerText = GameObject.Find ("LevelTimerText2").GetComponent<Text>( );
		level3TimerText = GameObject.Find ("LevelTimerText3").GetComponent<Text>( );
		level4TimerText = GameObject.Find ("LevelTimerText4").GetComponent<Text>( );
		level5TimerText = GameObject.Find ("LevelTimerText5").GetComponent<Text>( );
		
		level1RankText = GameObject.Find ("RankLevel1").GetComponent<Text>( );
		level2RankText = GameObject.Find ("RankLevel2").GetComponent<Text>( );
		level3RankText = GameObject.Find ("RankLevel3").GetComponent<Text>( );
		level4RankText = GameObject.Find ("RankLevel4").GetComponent<Text>( );
		level5RankText = GameObject.Find ("RankLevel5").GetComponent<Text>( );
		
		// Each label shows that level's slowest recorded duration, formatted by getStringForTimer;
		// level1 to level5 must exist in the initialized world.
		Level level = SoomlaLevelUp.GetLevel ("level1");
		level1TimerText.text = getStringForTimer (level.GetSlowestDurationMillis ());
		level = SoomlaLevelUp.GetLevel ("level2");
		level2TimerText.text = getStringForTimer (level.GetSlowestDurationMillis ());
		level = SoomlaLevelUp.GetLevel ("level3");
		level3TimerText.text = getStringForTimer (level.GetSlowestDurationMillis ());
		level = SoomlaLevelUp.GetLevel ("level4");
		level4TimerText.text = getStringForTimer (level.GetSlowestDurationMillis ());
		level = SoomlaLevelUp.GetLevel ("level5");
		level5TimerText.text = getStringForTimer (level.GetSlowestDurationMillis ());
		
		// AudioSource that toggleSound plays as feedback when sound is turned back on.
		soundOnClip = GameObject.Find ("SoundButton").GetComponent<AudioSource>();
		
		// Panels are looked up while still active and only then hidden, because GameObject.Find
		// does not return inactive objects.
		confirmationPanel = GameObject.Find ("ConfirmationPanel");
		confirmationPanel.SetActive (false);
		
		iapConfirmationPanel = GameObject.Find ("IAPConfirmationPanel");
		iapConfirmationPanel.SetActive (false);
		
		messagePanel = GameObject.Find ("MessagePanel");
		messagePanel.SetActive (false);
		
		sheriffPanel = GameObject.Find ("SheriffPanel");
		sheriffPanel.SetActive (false);
		
		// Sets the lock images and button state for levels 4 and 5 from the current gate state.
		resetLockImages ();
		
		// Where Unity Ads is not supported, the ad button is deactivated, so launchAdFor20Coins
		// cannot be reached from it.
		if (Advertisement.isSupported) {
			Advertisement.allowPrecache = true;
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
		} else {
			GameObject.Find ("AdButton").SetActive(false);
		}
		
		// Makes Google Play Games the Social.Active platform, which onGateOpened later casts to
		// PlayGamesPlatform.
		PlayGamesPlatform.Activate();
		
		// Sign-in completes asynchronously; GCActive in PlayerPrefs records 1 on success and 0 on
		// failure.
		Social.localUser.Authenticate((bool success) => {
		                              
		                              if (success) {
		                                  Debug.Log("Authentication successful");
		                                  PlayerPrefs.SetInt("GCActive", 1);
		                                  
		                                  // Each returned achievement whose ID matches one of
		                                  // three known IDs sets a PlayerPrefs flag (50earned,
		                                  // 100earned or 500earned) to 1, whatever its completion
		                                  // state. Other achievements are only logged.
		                                  PlayGamesPlatform.Instance.LoadAchievements(achievements =>
		                                                          {
		                                                              if (achievements.Length > 0){
		                                                                  Debug.Log("Got " + achievements.Length + " achievement instances");
		                                                                  string debug_achievements_string = "My achievements:\n";
		                                                                  foreach (IAchievement achievement in achievements) {
		                                                                      debug_achievements_string += "\t" + achievement.id + " " + achievement.percentCompleted + " " + achievement.completed + " " + achievement.lastReportedDate + "\n";
		                                                                      if(achievement.id.Equals("YOUR_ACHIEVEMENT_ID_1")){
		                                                                          PlayerPrefs.SetInt("50earned",1);
		                                                                      } else if (achievement.id.Equals("YOUR_ACHIEVEMENT_ID_2")){
		                                                                          PlayerPrefs.SetInt("100earned",1);
		                                                                      } else if (achievement.id.Equals("YOUR_ACHIEVEMENT_ID_3")) {
		                                                                          PlayerPrefs.SetInt("500earned",1);
		                                                                      }
		                                                                  }
		                                                                  Debug.Log(debug_achievements_string);
		                                                              }
		                                                              else {
		                                                                  Debug.Log("No achievements returned");
		                                                              }
		                                                          });


		                                  // Leaderboard scores are fetched here only to be written
		                                  // to the debug log.
		                                  PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID", scores => {
		                                      if (scores.Length > 0){
		                                                                  Debug.Log("Got " + scores.Length + " scores");
		                                                                  string debug_scores_string = "Leaderboard:\n";
		                                                                  foreach (IScore score in scores) {
		                                                                      debug_scores_string += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
		                                                                  }
		                                                                  Debug.Log(debug_scores_string + Social.localUser.id);
		                                                              }
		                                                              else {
		                                                                  Debug.Log("No scores loaded pgps");
		                                                              }
		                                      });
		                              }
		                              else {
		                                  Debug.Log("Authentication failed");
		                                  PlayerPrefs.SetInt("GCActive", 0);
		                              }
		                              });
		
	}
	
	/// <summary>
	/// Removes the same six handlers that Start added, so the static events keep no reference to
	/// this destroyed component.
	/// </summary>
	void OnDestroy () {
		StoreEvents.OnMarketItemsRefreshFinished -= onMarketItemsRefreshFinished;
		StoreEvents.OnMarketPurchase -= onMarketPurchase;
		StoreEvents.OnGoodBalanceChanged -= onGoodBalanceChanged;
		StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
		LevelUpEvents.OnGateOpened -= onGateOpened;
		StoreEvents.OnItemPurchased -= onItemPurchased;
	}
	
	/// <summary>
	/// Chooses the message from which of gained and lost are non-empty: only gained, only lost, or
	/// both. When both are empty, the text is left as it was, but the panel still opens.
	/// </summary>
	void showSheriffPanel () {
		int gainedLength = gained.Length;
		int lostLength = lost.Length;
		
		if (lostLength == 0 && gainedLength > 0) {
			sheriffMsgText.text = string.Format (languageManager.GetTextValue ("Level.Sheriff.Gained"), gained);
		} else if (lostLength > 0 && gainedLength == 0) {
			sheriffMsgText.text = string.Format (languageManager.GetTextValue ("Level.Sheriff.Lost"), lost);
		} else if (lostLength > 0 && gainedLength > 0) {
			sheriffMsgText.text = string.Format (languageManager.GetTextValue ("Level.Sheriff.Both"), gained, lost);
		}
		
		sheriffPanel.SetActive (true);
	}
	
	/// <summary>
	/// Appends a level number, putting a comma before every entry after the first; adding 2 and
	/// then 4 gives "2,4".
	/// </summary>
	void addGainedSheriff (int level){
		
		if (string.Empty.Equals (gained)) {
			gained += level;
		} else {
			gained = gained + "," + level;
		}
	}
	
	/// <summary>
	/// Builds the lost list the same way addGainedSheriff builds gained.
	/// </summary>
	void addLostSheriff (int level){
		
		if (string.Empty.Equals (lost)) {
			lost += level;
		} else {
			lost = lost + "," + level;
		}
	}
	
	/// <summary>
	/// Formats milliseconds as HH:MM:SS. For example, 3725000 ms is 3725 s, which is 1 hour with
	/// 125 s left, then 2 min and 5 s, giving "01:02:05". Sub-second remainders are dropped, and
	/// hours above 99 print with more digits.
	/// </summary>
	public static string getStringForTimer(long millis) {
        long seconds = millis / 1000;

        int hours = Mathf.FloorToInt(seconds / 3600);

        seconds -= (hours * 3600);
        int sec = (int) seconds % 60;
        int min = (int) seconds / 60;
        return string.Format("{0:00}:{1:00}:{2:00}", hours, min, sec);
    }
	
	public void launchWebsite(){
		Application.OpenURL("http://studio.example/traffic-game");
	}
	
	/// <summary>
	/// Flips between volume 0 and 1 and saves the result under the audio pref that Start reads. The
	/// click clip plays only when turning sound on, since at volume 0 it would be silent.
	/// </summary>
	public void toggleSound(){
		if (AudioListener.volume > 0) {
			AudioListener.volume = 0;
			PlayerPrefs.SetFloat ("audio", 0);
		} else {
			AudioListener.volume = 1;
			soundOnClip.Play ();
			PlayerPrefs.SetFloat ("audio", 1);
		}
		
		setSoundText (AudioListener.volume);
	}

	/// <summary>
	/// Any positive value counts as on.
	/// </summary>
	void setSoundText (float audioPrefs) {

		if (audioPrefs > 0) {
			soundOn.SetActive (true);
			soundOff.SetActive (false);
		} else {
			soundOn.SetActive (false);
			soundOff.SetActive (true);
		}
	}
	
	/// <summary>
	/// For level4Gate and level5Gate: an open gate hides its lock image and enables its button, and
	/// a closed gate shows the lock and disables the button. A lock image that is already hidden is
	/// not found by GameObject.Find, and the null checks skip it.
	/// </summary>
	void resetLockImages () {
		Gate gate4 = SoomlaLevelUp.GetGate ("level4Gate");
		
		if (gate4.IsOpen ()) {
			if( GameObject.Find("LockImage4") != null){
				GameObject.Find ("LockImage4").SetActive (false);
			}
			GameObject.Find ("ButtonL4").GetComponent<Button>( ).interactable = true;
			// An open gate also sets isOneLevelUnlocked, which changes the achievement that the
			// next onGateOpened reports.
			isOneLevelUnlocked = true;
		} else {
			GameObject.Find ("ButtonL4").GetComponent<Button>( ).interactable = false;
			if( GameObject.Find("LockImage4") != null){
				GameObject.Find ("LockImage4").SetActive (true);
			}
		}
		
		Gate gate5 = SoomlaLevelUp.GetGate ("level5Gate");
		
		if (gate5.IsOpen ()) {
			
			if( GameObject.Find("LockImage5") != null){
				GameObject.Find ("LockImage5").SetActive (false);
			}
			GameObject.Find ("ButtonL5").GetComponent<Button>( ).interactable = true;
			isOneLevelUnlocked = true;
		} else {
			if( GameObject.Find("LockImage5") != null){
				GameObject.Find ("LockImage5").SetActive (true);
			}
			GameObject.Find ("ButtonL5").GetComponent<Button>( ).interactable = false;
		}
	}
	
	/// <summary>
	/// Escape, which is also the Android back button in Unity, quits the application from this
	/// screen.
	/// </summary>
	void Update () {
		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit();
		}
		
	}
	
	/// <summary>
	/// Maps 1 to 6 onto scenes Level1 to Level6; any other number does nothing.
	/// </summary>
	public void loadLevel (int level) {
		if (level == 1) {
			Application.LoadLevel ("Level1");
		} else if (level == 2) {
			Application.LoadLevel ("Level2");
		} else if (level == 3) {
			Application.LoadLevel ("Level3");
		} else if (level == 4) {
			Application.LoadLevel ("Level4");
		} else if (level == 5) {
			Application.LoadLevel ("Level5");
		} else if (level == 6) {
			Application.LoadLevel ("Level6");
		}
	}
	
	public void buy100Coins () {
		
	}
	
	/// <summary>
	/// These buy methods only open the confirmation panel; the purchase itself starts in startIAP.
	/// </summary>
	public void buy500Coins () {
		
		launchIAPDialog (500, "coins_500_ID");
		
	}
	
	public void buy1000Coins () {
		
		launchIAPDialog (1000, "coins_1000_ID");
	}
	
	public void buy2000Coins () {
		
		launchIAPDialog (2000, "coins_2000_ID");
	}
	
	/// <summary>
	/// Shows the rewarded video only when an ad is ready. A result whose text is Finished grants 50
	/// coins; any other result grants nothing.
	/// </summary>
	public void launchAdFor20Coins () {
		
		if (Advertisement.isReady ()) {
			
			Advertisement.Show ("rewardedVideoZone", new ShowOptions {
				pause = true,
				resultCallback = result => {
					if(result.ToString().Equals ("Finished")) {
						StoreInventory.GiveItem ("coin_currency_ID", 50);
					}
				}
			});
		}
	}

	/// <summary>
	/// Each lockImage method stores a level and its coin cost (500 for level 3, 1000 for levels 4
	/// and 5) before opening the dialog that startPurchase confirms.
	/// </summary>
	public void lockImage3 () {
		selectedCoins = 500;
		selectedLevel = 3;
		launchDialog (selectedLevel, selectedCoins);
	}
	
	public void lockImage4 () {
		selectedCoins = 1000;
		selectedLevel = 4;
		launchDialog (selectedLevel, selectedCoins);
	}
	
	public void lockImage5 () {
		selectedCoins = 1000;
		selectedLevel = 5;
		launchDialog (selectedLevel, selectedCoins);
	}
	
	public void closeDialog () {
		confirmationPanel.SetActive (false);
	}
	
	public void launchDialog (int level, int coins) {
		confirmationPanel.SetActive (true);
		
		// The localized template receives the level and then the coin cost as format arguments.
		string text = string.Format (languageManager.GetTextValue ("Level.Confirmation.Text"), level, coins);
		
		confirmationText.text = text;
	}
	
	public void launchIAPDialog (int coins, string pID) {
	
		selectedProductID = pID;
		
		iapConfirmationPanel.SetActive (true);
	
		string price = string.Empty;
		
		// Only an amount of exactly 1000 uses marketPrice[0]; every other amount, including 500
		// and 2000, shows marketPrice[1].
		if (coins == 1000) {
			price = marketPrice [0];
		} else {
			price = marketPrice [1];
		}
		
		string text = string.Format (languageManager.GetTextValue ("IAP.Confirmation.Text"), coins, price);
	
		iapConfirmationText.text = text;
	
	}
	
	public void closeIAPDialog () {
		iapConfirmationPanel.SetActive (false);
	}
	
	/// <summary>
	/// Hides the panel and passes selectedProductID to the store; results arrive later through
	/// store events such as onMarketPurchase.
	/// </summary>
	public void startIAP () {
		iapConfirmationPanel.SetActive (false);
		
		StoreInventory.BuyItem (selectedProductID);
	}
	
	/// <summary>
	/// Confirms a level unlock. A balance below selectedCoins shows the not-enough-coins message;
	/// otherwise the gate named "level" + selectedLevel + "Gate" is opened.
	/// </summary>
	public void startPurchase () {
		
		int coins = selectedCoins;
		int level = selectedLevel;
		
		confirmationPanel.SetActive (false);
		
		if (StoreInventory.GetItemBalance ("coin_currency_ID") < coins) {
			messagePanel.SetActive (true);
			messageText.text = languageManager.GetTextValue("Level.NotEnoughCoins");
		} else {
			
			Gate gate = SoomlaLevelUp.GetGate ("level" + level + "Gate");
			
			// coins_purchased counts coins bought with real money. At 1000 or more it drops by
			// 1000 on each unlock, so 2000 becomes 1000, while values below 1000 are written back
			// unchanged.
			int purchasedCoins = PlayerPrefs.GetInt ("coins_purchased", 0);
			
			if (purchasedCoins > 999) {
				purchasedCoins = purchasedCoins - 1000;
			}
			
			PlayerPrefs.SetInt ("coins_purchased",purchasedCoins);
			
			gate.Open ();
		}
		
	}
	
	public void closeMessagePanel () {
		messagePanel.SetActive (false);
	}
	
	public void closeSheriffPanel () {
		sheriffPanel.SetActive (false);
	}
	
	/// <summary>
	/// Shows the new balance; the label is found again by name rather than through coinsText.
	/// </summary>
	public void onCurrencyBalanceChanged (VirtualCurrency virtualCurrency, int balance, int amountAdded){
		GameObject.Find("CoinsText").GetComponent<Text>( ).text = balance + string.Empty ;
	}
	
	public void onGoodBalanceChanged (VirtualGood good, int balance, int amountAdded){
	}
	
	public void onGateOpened (Gate gate) {
		// The first gate opened while isOneLevelUnlocked is false reports one achievement at 100
		// percent and sets the flag; later openings report the other one.
		if (isOneLevelUnlocked) {
			((GooglePlayGames.PlayGamesPlatform) Social.Active).ReportProgress("YOUR_ACHIEVEMENT_ID_5", 100.0, (bool success) => {});
		} else {
			((GooglePlayGames.PlayGamesPlatform) Social.Active).ReportProgress("YOUR_ACHIEVEMENT_ID_4", 100.0, (bool success) => {});
			isOneLevelUnlocked = true;
		}
		
		// Updates the lock images and buttons to match the gate that just opened.
		resetLockImages ();
	}
	
	/// <summary>
	/// Needs at least two items. If the first item is the 1000-coin product, its price fills slot 0
	/// and the second item fills slot 1; otherwise the order is swapped. Prices come in micros and
	/// are rounded to whole units, so 1990000 micros becomes 1.99 and prints as 2.
	/// </summary>
	public void onMarketItemsRefreshFinished (List<MarketItem> items) {
		
		if (items[0].ProductId.Equals ("coins_1000_prod_id")) {
			marketPrice [0] = items [0].MarketCurrencyCode + " " + Mathf.Round (items [0].MarketPriceMicros / 1000000f) ;
			marketPrice [1] = items [1].MarketCurrencyCode + " " + Mathf.Round (items [1].MarketPriceMicros / 1000000f) ;
		} else {
			marketPrice [1] = items [0].MarketCurrencyCode + " " + Mathf.Round (items [0].MarketPriceMicros / 1000000f) ;
			marketPrice [0] = items [1].MarketCurrencyCode + " " + Mathf.Round (items [1].MarketPriceMicros / 1000000f) ;
		}
	}
	
	/// <summary>
	/// Adds 1000 or 2000 to the coins_purchased counter for the two coin packs; any other item
	/// writes the counter back unchanged. startPurchase later draws this counter down.
	/// </summary>
	public void onMarketPurchase (PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string,string> payload) {
		
		int previousValue = PlayerPrefs.GetInt ("coins_purchased", 0);
		
		if (pvi.ItemId.Equals ("coins_1000_ID")) {
			
			previousValue = previousValue + 1000;
			
		} else if (pvi.ItemId.Equals ("coins_2000_ID")) {
			
			previousValue = previousValue + 2000;
		}
		
		PlayerPrefs.SetInt ("coins_purchased", previousValue);
	}
	
	public void onItemPurchased (PurchasableVirtualItem pvi, string payload){
	}
	
	/// <summary>
	/// Opens the leaderboard UI of Social.Active, the Play Games platform activated in Start.
	/// </summary>
	public void showLeaderboard () {
		
		Social.ShowLeaderboardUI ();
	}
}
