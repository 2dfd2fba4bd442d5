/*
 * Startup error popup. Show maps a status key to one icon and a set of buttons, logs the case to
 * analytics, and activates the panel. The buttons then route control back to UserDataController:
 * retry reruns the maintenance check and continue moves on to social login info, while update
 * opens a store page. Retry and continue hide the panel first.
 */
using UnityEngine;
using UnityEngine.UI;
using welvalin.ui;
using System.Collections.Generic;

public class PopupMainInitForErrors : MonoBehaviour {
	
	[SerializeField]
	private UnityEngine.UI.Text message;
	[SerializeField]
	private GameObject iconUpdate;
	[SerializeField]
	private GameObject iconMant;
	[SerializeField]
	private GameObject iconInternet;

	[SerializeField]
	private GameObject buttonUpdate;
	[SerializeField]
	private GameObject buttonContinue;
	[SerializeField]
	private GameObject buttonRetry;

	private string urlHexosAndroid="https://play.google.com/store/apps/details?id=com.obsaren.hexosthegame&hl=en&source=UpdateInit";
	private string urlHexosAmazon="https://www.amazon.com/SolteRel-Games-Hexos-FoG/dp/B01N32UU0C?source=UpdateInit";
	private string urlHexosIos="https://itunes.apple.com/es/app/hexos-factions-of-graphenia/id1173809813?source=UpdateInit";

	public void Show(string message, string icon, bool showDoubleButtons = false)
	{
		// The message is set and the panel activated before any branch, so every key, known or
		// not, shows the popup.
		this.message.text = message;

		this.gameObject.SetActive(true);
		// Optional update is the only case that offers both update and continue, so the player can
		// skip it.
		if (icon=="updateoptional") {
			// optional update
			MPAnalytics.sendEvent("PopupInit", new Dictionary<string, object>{ { "Action", "Update" } } );
			this.iconUpdate.SetActive(true);
			this.iconMant.SetActive(false);
			this.iconInternet.SetActive(false);
			
			this.buttonUpdate.SetActive(true);
			this.buttonContinue.SetActive(true);
			this.buttonRetry.SetActive(false);
		} else if (icon=="updatemandatory") {
			// Mandatory update leaves update as the only button, so the player cannot go on in the
			// game from here.
			MPAnalytics.sendEvent("PopupInit", new Dictionary<string, object>{ { "Action", "UpdateMandatory" } } );
			this.iconUpdate.SetActive(false);
			this.iconMant.SetActive(false);
			this.iconInternet.SetActive(true);
			
			this.buttonUpdate.SetActive(true);
			this.buttonContinue.SetActive(false);
			this.buttonRetry.SetActive(false);
		} else if (icon=="internet") {
			MPAnalytics.sendEvent("PopupInit", new Dictionary<string, object>{ { "Action", "NoInternet" } } );
			this.iconUpdate.SetActive(false);
			this.iconMant.SetActive(false);
			this.iconInternet.SetActive(true);
			
			this.buttonUpdate.SetActive(false);
			this.buttonContinue.SetActive(false);
			this.buttonRetry.SetActive(true);
		} else if (icon=="maintenance") {
			MPAnalytics.sendEvent("PopupInit", new Dictionary<string, object>{ { "Action", "Maintenance" } } );
			this.iconUpdate.SetActive(false);
			this.iconMant.SetActive(true);
			this.iconInternet.SetActive(false);
			
			this.buttonUpdate.SetActive(false);
			this.buttonContinue.SetActive(false);
			this.buttonRetry.SetActive(true);
		} else {
			// Any unrecognised key, null included, lands here and is shown like maintenance, with
			// its icon and only a retry button.
			MPAnalytics.sendEvent("PopupInit", new Dictionary<string, object>{ { "Action", "Unexpected Error" } } );
			this.iconUpdate.SetActive(false);
			this.iconMant.SetActive(true);
			this.iconInternet.SetActive(false);
			
			this.buttonUpdate.SetActive(false);
			this.buttonContinue.SetActive(false);
			this.buttonRetry.SetActive(true);
		}

	}
	
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void updateButton(){
		
		MPAnalytics.sendEvent("PopupInit", new Dictionary<string, object>{ { "Action", "ButtonUpdate" } } );
		
		Application.OpenURL(urlHexosAndroid);
	}
	
	public void retryButton(){
		// The panel is hidden before the check runs again, and the controller decides what appears
		// next.
		Hide();
		welvalin.util.Singleton<UserDataController>.instance.CheckForMaintenance();
	}

	public void continueButton(){
		Hide();
		welvalin.util.Singleton<UserDataController>.instance.GetSocialLoginInfo();
	}
}
