/*
 * Shows a login-choice popup. The Facebook path asks for read permissions only when the SDK
 * reports no session. Either an existing session or a successful login callback loads the Facebook
 * profile through the UserDataController singleton, then fades the popup out and deactivates it.
 * The other path fades out and tells the same controller to go on without Facebook.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.ui;


public class FacebookLoginPopup : MonoBehaviour {

	[SerializeField]
	AlphaBlendOpenCloseFX alphaBlendComponent;
	[SerializeField]
	GameObject facebookLoginButton;
	[SerializeField]
	GameObject continueButton;

	public void show() {
		this.gameObject.SetActive(true);
		return;
	}

	public void Hide() {
		this.gameObject.SetActive(false);
		return;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void continueWithoutFacebookButton() {

		alphaBlendComponent.DoCloseEffect(
			delegate
			{
				Hide();
			}
		);
		
		// This runs right away, not after the fade, so the controller starts its work while the
		// popup is still closing.
		welvalin.util.Singleton<UserDataController>.instance.ContinueWithoutFacebook();
	}

	public void continueWithFacebookButton() {
		Debug.Log("Click fb login");
		FacebookLogin();
	}



	public void FacebookLogin() {
		if (FB.IsLoggedIn){

			welvalin.util.Singleton<UserDataController>.instance.LoadFacebookProfile();

			alphaBlendComponent.DoCloseEffect(
				delegate
				{
					Hide();
				}
			);
		}else{
			var perms = new List<string>(){"public_profile", "email", "user_friends"};
			FB.LogInWithReadPermissions(perms, AuthFBCallback);
		}
	}

	private void AuthFBCallback(ILoginResult result) {
		if (FB.IsLoggedIn){
			welvalin.util.Singleton<UserDataController>.instance.LoadFacebookProfile();
			
			alphaBlendComponent.DoCloseEffect(
				delegate
				{
					Hide();
				}
			);
		}else{
			Debug.Log("User cancelled/error login.");
		}
	}
}
