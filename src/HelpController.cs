/*
 * Runs a one-time tutorial. Each press of the next button hides the current help object and shows
 * the next one with its localized text. After the last page, the press stores the "help" flag and
 * loads the level menu. Awake checks that flag, so a finished tutorial skips straight to the menu.
 */
using UnityEngine;
using System.Security.Cryptography;
using Soomla;
using Soomla.Store;
using SmartLocalization;
using UnityEngine.UI;

public class HelpController : MonoBehaviour {

	private int helpId;
	private Text helpText;
	private Text btnText;
	private GameObject currentObject;

	private LanguageManager languageManager;

	/// <summary>
	/// Localization keys, indexed in step with helpObjects. helpObjects needs at least eight
	/// entries, and entries 0 to 7 must be set because Start and onNextPress activate them without
	/// a null check.
	/// </summary>
	private string[] helpTexts = {"Tutorial.Help.1", "Tutorial.Help.2", "Tutorial.Help.3",
		"Tutorial.Help.4", "Tutorial.Help.5", "Tutorial.Help.6", "Tutorial.Help.7", "Tutorial.Help.8" };
	public GameObject[] helpObjects = new GameObject[10];


	void Awake(){
		// GetInt returns 0 when the key is absent, so a first run shows the tutorial.
		int tutorialDone = PlayerPrefs.GetInt ("help");
		if(tutorialDone == 1){
			Application.LoadLevel("levelMenu");
		}
	}

	void Start () {

		//sets language
		languageManager = LanguageManager.Instance;
		SmartCultureInfo language = languageManager.GetSupportedSystemLanguage();
		languageManager.ChangeLanguage(language);
	
		btnText = GameObject.Find ("ButtonText").GetComponent<Text>();
		btnText.text = languageManager.GetTextValue ("Tutorial.Btn.Next");

		//shows first help
		currentObject = helpObjects [0];
		currentObject.SetActive (true);

		helpText = GameObject.Find ("HelpText").GetComponent<Text> ();
		helpText.text = languageManager.GetTextValue (helpTexts [0]);

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void onNextPress(){

		//sets curent object to inactive
		if (helpObjects [helpId] != null) {
			helpObjects [helpId].SetActive (false);
		}

		//sets done button text
		if(helpId == helpTexts.Length -2){
			btnText.text = languageManager.GetTextValue ("Tutorial.Btn.Done");
		}
		if(helpId == helpTexts.Length -1){
			print ("load level");
			PlayerPrefs.SetInt("help", 1);
			Application.LoadLevel("levelMenu");
		} else {
			helpText.text = languageManager.GetTextValue (helpTexts [++helpId]);
			helpObjects [helpId].SetActive (true);
		}

	}
}
