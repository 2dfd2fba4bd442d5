/*
 * Drives one reward card on the pack-opening screen. SetupCard fills its art, texts, faction
 * ribbon and rarity effect from the card database and records the card in the local collection,
 * StartPresentationTweens flies it into place, and a click flips it face up. After presentation
 * the card drifts around its resting spot in an endless chain of small tweens until KillTweens
 * stops it, and Unflip returns it face down for reuse. The flip reports to the
 * PackAnimatorController on the card's parent, so cards must sit directly under that object.
 */
using UnityEngine;
using DG.Tweening;
using obsaren.API;
using obsaren.game;
using welvalin.core;
using welvalin.util;
using welvalin;
using I2.Loc;
using UnityEngine.UI;
using TMPro;
using obsaren;

public class RewardCard : MonoBehaviour
{
	#region "public properties"
	public float                FlipTime;
	public CardsDDBBDataStructure      myCard;
	public GameObject			NewCardLabel;
	public GameObject           CardArt;
	public GameObject           ToolTipPanel;
	public TextMeshPro          PowerText;
	public GameObject           SpellIcon;
	public Text                 CardNameText;
	public Text                 CardSkillText;

	[SerializeField]
	public GameObject LegendaryGem;
	[SerializeField]
	public GameObject EpicGem;
	[SerializeField]
	public GameObject RareGem;
	[SerializeField]
	public GameObject CommonGem;

	[SerializeField]
	private MeshRenderer factionRibbon;
	#endregion
	#region "private properties"
	private bool                fliped;
	/// <summary>
	/// Euler target that turns the card face up; Unflip's (-90, 180, 0) is the face-down pose.
	/// </summary>
	private Vector3             flip                            = new Vector3( -90, 0, 0);
	/// <summary>
	/// Maximum drift on x and y, in local units, from the resting position.
	/// </summary>
	private float				floatingMargin					= 0.25f;
	private Vector3				originPosition					= Vector3.zero;
	private Vector3				randomFloatPosition				= Vector3.zero;
	private AudioClip			audioRotateCard;
	#endregion
	[Header("Audio")]
	[SerializeField]
	private AudioClip			showCardOpenPack;
	[SerializeField]
	private AudioClip			rotateCardCommon;
	[SerializeField]
	private AudioClip			rotateCardRare;
	[SerializeField]
	private AudioClip			rotateCardEpic;
	[SerializeField]
	private AudioClip			rotateCardLegendary;
	
	[SerializeField]
	private Renderer card3D;

	public void OnMouseDown()
	{
		if (!fliped)
		{
			flipCard();
		}
	}

	public void SetHitboxActive(bool act)
	{
		this.gameObject.GetComponent<BoxCollider>().enabled = act;
	}

	public void SetupCard(string id)
	{
		myCard = UserDataController.instance.cardsDDBB.GetCardDDBBStructure(id);

		// Renderer.material gives a per-renderer material instance, so the art change affects only
		// this card.
		Texture texture = Resources.Load(GameConstants.CardsPath + myCard.Id) as Texture;
		Material mat = CardArt.GetComponent<Renderer>().material;
		mat.mainTexture = texture;

		CardArt.GetComponent<Renderer>().material = mat;

		Material cardMatBack = Resources.Load(GameConstants.CardBackPath + myCard.FactionEnum.ToString()) as Material;
		// Renderer.materials returns a copy of the array, so the changed array must be assigned
		// back; slot 1 holds the faction card back, so card3D needs at least two materials.
		Material[] cardsMat = card3D.materials;
		cardsMat[1] = cardMatBack;
		card3D.materials = cardsMat;

		CardNameText.text = ScriptLocalization.Get("Cards/" + myCard.Id).ToUpper();
		CardSkillText.text = ScriptLocalization.Get("CardsSkills/" + myCard.Id);

		if (myCard.isMagic())
		{
			SpellIcon.SetActive(true);
			PowerText.text = string.Empty;
		} else
		{
			// show pow
			SpellIcon.SetActive(false);
			PowerText.text = myCard.Pow.ToString();
		}

		showFactionRibbon();

		bool isNewCard = true;
		// A card counts as new unless the collection already holds its Id with a quantity above
		// zero. Because a new card is appended with quantity 1, a second copy in the same pack,
		// set up later, shows no New label.
		for (int index=0; index <  UserDataController.instance.userData.collection.Count; index++)
		{
			if (UserDataController.instance.userData.collection[index].Id == myCard.Id && UserDataController.instance.userData.collection[index].Quantity > 0 ) isNewCard = false;
		}

		if (isNewCard) 
		{
			NewCardLabel.SetActive(isNewCard);
			CollectionDataServer thisCard = new CollectionDataServer();
			thisCard.Id = myCard.Id;
			thisCard.Quantity = 1;
			UserDataController.instance.userData.collection.Add(thisCard);
		} else
		{
			NewCardLabel.SetActive(isNewCard);

		}
		ShowCardRarityFX();
	}

	private void showFactionRibbon()
	{
		Sprite spriteRibbon =  Resources.Load<Sprite>(GameConstants.FactionRibbons + myCard.FactionEnum.ToString() + "_ribbon_small") as Sprite;
		Texture ribbonTexture = spriteRibbon.texture;
		Material factionRibbonMat		=	factionRibbon.material;
		factionRibbonMat.mainTexture	=	ribbonTexture;
		factionRibbon.material			=	factionRibbonMat;
	}

	public void ShowCardRarityFX()
	{
		hideAllRarityFX();
		// RarityEnum is a string compared with enum names; any value other than legendary, epic or
		// rare, including an unknown one, gets the common effect. The branch also picks the sound
		// flipCard plays.
		if (myCard.RarityEnum == E_RarityCardType.LEGENDARY.ToString())
		{
			LegendaryGem.SetActive(true);
			LegendaryGem.GetComponent<ParticleSystem>().Play();
			audioRotateCard = rotateCardLegendary;

		} else if (myCard.RarityEnum == E_RarityCardType.EPIC.ToString())
		{
			EpicGem.SetActive(true);
			EpicGem.GetComponent<ParticleSystem>().Play();
			audioRotateCard = rotateCardEpic;

		} else if (myCard.RarityEnum == E_RarityCardType.RARE.ToString())
		{
			RareGem.SetActive(true);
			RareGem.GetComponent<ParticleSystem>().Play();
			audioRotateCard = rotateCardRare;
		} else
		{
			CommonGem.SetActive(true);
			CommonGem.GetComponent<ParticleSystem>().Play();
			audioRotateCard = rotateCardCommon;
		}
	}

	private void hideAllRarityFX()
	{
		LegendaryGem.SetActive(false);
		EpicGem.SetActive(false);
		RareGem.SetActive(false);
		CommonGem.SetActive(false);
	}

	public void Unflip()
	{
		ToolTipPanel.GetComponent<CanvasGroup>().alpha = 0f;
		this.transform.localRotation = Quaternion.Euler(new Vector3(-90, 180, 0));
		this.transform.localPosition = Vector3.zero;
		fliped = false;
		// The hitbox stays off until StartPresentationTweens enables it, so face-down cards can't
		// be clicked before they are shown.
		SetHitboxActive(false);
		ToolTipPanel.SetActive(false);
		NewCardLabel.SetActive(false);
	}

	public void StartPresentationTweens(Vector3 destPos, Vector3 destScale, float duration)
	{
		SoundsGamePool.instance.PlaySound(showCardOpenPack);
		this.gameObject.SetActive(true);
		this.transform.DOMove(destPos, duration).SetEase(Ease.OutElastic);
		this.transform.DOScale(destScale, duration).SetEase(Ease.OutElastic).OnComplete(CardFinishedPresenting);
		// Enabled at once rather than on completion, so a card can be flipped while it is still
		// flying in.
		SetHitboxActive(true);
	}

	private void CardFinishedPresenting()
	{
		// The resting position is read only after the scale tween ends, so floating is centred on
		// the final spot.
		originPosition = this.transform.localPosition;
		randomFloat ();
	}

	private void flipCard()
	{
		// fliped is set, and the parent's counter bumped, only when the rotation completes.
		this.gameObject.transform.DORotate(flip, FlipTime, RotateMode.Fast).SetEase(Ease.InOutElastic).OnComplete(() => 
			{ 
				fliped = true;
				this.transform.parent.GetComponent<PackAnimatorController>().cardFlipped();
				ToolTipPanel.SetActive(true);
			});
		SoundsGamePool.instance.PlaySound(audioRotateCard);
		// Delayed by FlipTime so the tooltip fades in over 0.2 seconds once the rotation is done.
		ToolTipPanel.GetComponent<CanvasGroup>().DOFade(1, 0.2f).SetDelay(FlipTime);
	} 

	private void randomFloat()
	{
		float randomMarginH = Random.Range(-floatingMargin, floatingMargin);
		float randomMarginV = Random.Range(-floatingMargin, floatingMargin);
		// Each hop is measured from the origin, not from the previous hop, so drift stays within
		// the margin; origin (1, 2, 0) gives x in [0.75, 1.25] and y in [1.75, 2.25].
		randomFloatPosition = new Vector3(originPosition.x + randomMarginH, originPosition.y + randomMarginV, originPosition.z);
		// Each 3-second move starts the next one on completion, looping until KillTweens.
		this.gameObject.transform.DOLocalMove(randomFloatPosition, 3f).SetEase(Ease.Linear).OnComplete(() => 
			{ 
				randomFloat();
			});
	}

	public void KillTweens()
	{
		// Kills tweens on this transform without completing them, which ends the float loop; the
		// tooltip fade targets a CanvasGroup and is not included.
		this.transform.DOKill(false);
	}
}
