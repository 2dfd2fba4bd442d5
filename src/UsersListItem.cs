/*
 * Displays one user entry with name, avatar, Elo and optional position. With a Facebook id,
 * Configure requests the picture through the Graph API and sets the avatar in the callback;
 * otherwise it loads a card sprite from resources. Either path ends in doConfigure, which shows
 * the Elo and fades fully in, or marks the user unlinked and fades to 0.7 when Elo is 0.
 * Pointer-up notifies OnClickDone while isEnabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.MiniJSON;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

/**
 * User list item
 */

public class UsersListItem : MonoBehaviour, IPointerUpHandler
{	
	[SerializeField] private GameObject item;
	[SerializeField] public Text userName;
	[SerializeField] public Text userElo;
    [SerializeField] private GameObject Elo;
    [SerializeField] private Text Position;
    [SerializeField] public string posString;
	[SerializeField] public GameObject FBUnlinked;
	[SerializeField] public Image userAvatar;

	public Action<UsersListItem> OnClickDone;
	public int CurrentElo = 0;
	public string Static_uuid = "";
	public string Fb_id = "";
	private Color solid = new Color (1,1,1,1);
	private Color transparent = new Color (1,1,1,0.4f);
	public string CardAvatar = "";
	public bool isEnabled = true;

	public void Configure(string name, string fb_id = "", string static_uuid = "", int elo = 0, string cardAvatar ="", int position = 0)
	{
		// Without the item reference, nothing is configured at all.
		if (item != null)
		{
			Fb_id = fb_id;
			Static_uuid = static_uuid;
			CurrentElo = elo;
			userName.text = name;
			if (Fb_id != ""){
				LoadAvatarFB(fb_id);
			}
			else {
				setAvatar(cardAvatar);
				// CardAvatar is stored only on this branch, so the Facebook failure fallback uses
				// whatever value the field already holds.
				CardAvatar = cardAvatar;
			}
			checkShowPosition(position);
		}
	}

	private void LoadAvatarFB(string fbID)
	{
		FB.API ("/" + fbID + "/picture", HttpMethod.GET, userPhotoCallback);
	}

	/**	Callback for FB.API (Facebook call) -
		sets the user's avatar from the returned picture, or the card avatar on failure. */
	private void userPhotoCallback(IGraphResult result)
	{
		// The response arrives asynchronously, so the item reference is checked again here.
		if (string.IsNullOrEmpty(result.Error) && result.Texture != null && item != null)
		{
			Rect rectangle = new Rect(0, 0, result.Texture.width, result.Texture.height);
			// Pivot (0,0) is the bottom-left corner; 0.01 pixels per unit makes the sprite very
			// large in world units.
			userAvatar.sprite = Sprite.Create(result.Texture, rectangle, new Vector2(0, 0), 0.01f);
			doConfigure();
		}
		else {
			setAvatar(CardAvatar);
		}
	}

	private void setAvatar(string cardAvatar){
		userAvatar.sprite = Resources.Load<Sprite>(GameConstants.CardsPath + cardAvatar);
		doConfigure();
	}
	private void doConfigure(){
		// An Elo of 0 is treated as an unlinked user.
		if (CurrentElo != 0){
			userElo.text = CurrentElo.ToString ();
			GetComponent<CanvasGroup>().DOFade(1,1.0f);
		}
		else {
			setUnlinked();
			GetComponent<CanvasGroup>().DOFade(0.7f,1.0f);
		}
	}

	private void setUnlinked(){
		// Zero-duration fades hide the Elo group and show the unlinked marker without animation.
		Elo.GetComponent<CanvasGroup>().DOFade(0,0);
		FBUnlinked.GetComponent<CanvasGroup>().DOFade(1,0);
	}

    public void OnPointerUp(PointerEventData eventData)
    {
		if (isEnabled) {
			if( OnClickDone!=null){
				//subscribers check
				OnClickDone(this);
			}
		}
	}

    private void LoadFBName(string fbID)
    {
        FB.API("/" + fbID + "?fields=name", HttpMethod.GET, userNameFBCallback);
    }

    public void userNameFBCallback(IResult result)
    {
        // Reads the "name" field from the raw JSON reply; if the key is absent the label is left
        // unchanged.
        var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        object obj;
        if (dict.TryGetValue("name", out obj))
        {
            string name = obj.ToString();
            userName.text = name;
        }
    }

    private void checkShowPosition(int position)
    {
        // A position of 0 or below leaves the position label untouched.
        if(position > 0){
            posString = position.ToString();
            Position.text = position.ToString();
            Position.GetComponent<CanvasGroup>().alpha = 0.7f;
        }
    }
}
