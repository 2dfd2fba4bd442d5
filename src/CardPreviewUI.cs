/*
 * Shows a card preview panel with the card's texts and image, scaling it in from zero with a
 * DOTween tween, and scales it out again on Hide. A card in the local field row, unless it is a
 * local draw, gets the panel placed above its viewport position; any other card gets the position
 * the panel had in Awake. Outside local draws, the panel is then pushed back horizontally when it
 * spills past either screen edge. Show and Hide each kill running tweens on the rect first, so
 * either can interrupt the other.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class CardPreviewUI : MonoBehaviour 
{
	[SerializeField]
	Text Description;
	[SerializeField]
	Text Name;
	[SerializeField]
	Text Type;
	[SerializeField]
	Text Faction;
	[SerializeField]
	Text BasePow;
	[SerializeField]
	Image cardImage;
	[SerializeField]
	GameObject cardPreviewGO;
	[SerializeField]
	Image backgroundImagePopup;
	[SerializeField]
	RectTransform rectTransform;
	private Vector3 initPos;
	[SerializeField]
	private float pixelOffsetFromBottom = 40;  //pixels off the bottom of the cards

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		// Starts invisible; initPos captured here is the fallback position Show uses.
		transform.localScale = Vector3.zero;

		initPos = transform.localPosition;
	}

	public void Show(CardController card, string description, string name, string type, string faction, string basePow, bool isLocalDraw = false)
	{
		DG.Tweening.DOTween.Kill(rectTransform,false);
		rectTransform.localScale = Vector3.zero;
		this.Description.text = description;
		string nameFinal = name;
		// Names longer than 18 characters are cut to 15 and get "...", so a 20-character name
		// becomes 18 characters.
		if (nameFinal.Length > 18)
		{
			nameFinal = nameFinal.Remove(15);
			nameFinal += "...";
		}
		this.Name.text = nameFinal.ToUpper();
		this.Type.text = type;
		this.Faction.text = faction;
		this.BasePow.text = basePow;

		Vector2 posPreview = Camera.main.WorldToViewportPoint(card.GetCurrentPosition());
		if(card.GetRow() == E_Row.LOCAL_FIELD && !isLocalDraw)
		{
			// Viewport coordinates are scaled by 1000; a card at (0.5, 0.2) with a 300-high popup
			// and offset 40 lands at (500, 390).
			rectTransform.localPosition = new Vector2((posPreview.x*1000), (posPreview.y * 1000) + (backgroundImagePopup.rectTransform.rect.height * 0.5f) + pixelOffsetFromBottom);

		}
		else
		{
			rectTransform.localPosition = new Vector2(initPos.x, initPos.y);

		}

		if(!isLocalDraw)
		{
			// Positive when the panel's right edge passes Screen.width, negative otherwise.
			float outOfScreenSize = rectTransform.localPosition.x+(backgroundImagePopup.rectTransform.rect.width*0.5f) - Screen.width;
			// Triggers once the right edge reaches 95% of the screen width; the panel then moves
			// left by half its width plus twice the overflow.
			if( rectTransform.localPosition.x+(backgroundImagePopup.rectTransform.rect.width*0.5f) >= Screen.width*0.95f )
			{
				rectTransform.localPosition = new Vector3(rectTransform.localPosition.x - (backgroundImagePopup.rectTransform.rect.width*0.5f) - Mathf.Abs(outOfScreenSize * 2.0f), rectTransform.localPosition.y, 0);

			}
			else if( rectTransform.localPosition.x-(backgroundImagePopup.rectTransform.rect.width*0.5f) < 0)
			{
				// The left edge's negative overshoot, doubled, is added to move the panel right.
				float outOfScreenSizeLeft = rectTransform.localPosition.x-(backgroundImagePopup.rectTransform.rect.width*0.5f);
				rectTransform.localPosition = new Vector3(rectTransform.localPosition.x + Mathf.Abs(outOfScreenSizeLeft * 2.0f), rectTransform.localPosition.y, 0);
			}
		}

		rectTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
		// The sprite is loaded from Resources by the card's id under GameConstants.CardsPath.
		cardImage.sprite = Resources.Load<Sprite>(GameConstants.CardsPath + card.GetId ());
	}

	public void Hide()
	{
		DG.Tweening.DOTween.Kill(rectTransform,false);
		rectTransform.localScale = Vector3.one;
		rectTransform.DOScale(Vector3.zero, 0.1f).SetEase(Ease.InBack);
	}
}
