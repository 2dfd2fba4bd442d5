/*
 * Fills a zoomed card view from a card record and fades it in or out through a CanvasGroup on the
 * same GameObject. init loads the faction ribbon, art, localized name and skill text, and slot
 * cost, and shows either the power or a spell marker. It then lights the rarity gem and toggles
 * visibility using zoomCardRowIsOn. show and hide also switch the particles of the optional grid
 * off and on, so the grid's effects stay hidden while the zoom is visible.
 */
using System;
using DG.Tweening;
using obsaren.game;
using UnityEngine;
using UnityEngine.UI;

public class ZoomCardFromDeck: MonoBehaviour{

	[SerializeField] Image cardArtImage;
    [SerializeField] Image cardFrame;
    [SerializeField] Text cardPower;
    [SerializeField] Text cardDescription;
    [SerializeField] Text cardSlotCost;
    [SerializeField] Image Ribbon;
    [SerializeField] Text CardName;
     [SerializeField] GameObject spellGO;
    [SerializeField] CollectionBigCardGrid grid;

    [SerializeField] public GameObject LegendaryGem;
    [SerializeField] public GameObject EpicGem;
    [SerializeField] public GameObject RareGem;
    [SerializeField] public GameObject CommonGem;


    /// <summary>
    /// Card last passed to init; ShowCardRarityFX reads its rarity, so init must run before it.
    /// </summary>
    CardsDDBBDataStructure myCard;


	/// <summary>
	/// True between show and hide; decides whether the next init opens or closes the view.
	/// </summary>
	bool zoomCardRowIsOn;

	public Tween ShowTween;
	public Tween HideTween;


    public void init(CardsDDBBDataStructure cardData){
    	
    	myCard = cardData;

    	// A null card changes nothing on screen; only the stored card becomes null.
    	if(cardData != null){
            Ribbon.sprite = Resources.Load<Sprite>(GameConstants.FactionRibbons +cardData.FactionEnum+"_ribbon_big");
            cardDescription.text = I2.Loc.ScriptLocalization.Get("CardsSkills/"+cardData.Id);
            cardArtImage.sprite = Resources.Load<Sprite>(GameConstants.CardsPath+cardData.Id);
            cardSlotCost.text = cardData.Slots.ToString ();
            CardName.text = I2.Loc.ScriptLocalization.Get("Cards/"+cardData.Id).ToUpper();
            // Only the UNIT type shows power; every other type shows the spell marker instead.
            if(cardData.Type == E_CardType.UNIT.ToString()){
                cardPower.text = cardData.Pow.ToString ();
                spellGO.SetActive(false);
                cardPower.gameObject.SetActive(true);
            }
            else
            {
                spellGO.SetActive(true);
                cardPower.gameObject.SetActive(false);
            }
			ShowCardRarityFX ();


            // init toggles: a first call shows the view, and a second call while it is shown hides
            // it, even when a different card is passed.
            if(!zoomCardRowIsOn){
                show();
            }
            else
            {
                hide();
            }
		}
    }


        public void ShowCardRarityFX()
    {

        hideAllRarityFX();

        // Rarity is a string compared with enum names; any value other than LEGENDARY, EPIC or
        // RARE falls back to the common gem.
        if (myCard.RarityEnum == E_RarityCardType.LEGENDARY.ToString())
        {
            LegendaryGem.SetActive(true);
            LegendaryGem.GetComponent<ParticleSystem>().Play();
        }
        else if (myCard.RarityEnum == E_RarityCardType.EPIC.ToString())
        {
            EpicGem.SetActive(true);
            EpicGem.GetComponent<ParticleSystem>().Play();
        }
        else if (myCard.RarityEnum == E_RarityCardType.RARE.ToString())
        {
            RareGem.SetActive(true);
            RareGem.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            CommonGem.SetActive(true);
            CommonGem.GetComponent<ParticleSystem>().Play();
        }

    }

    void hideAllRarityFX()
    {
        LegendaryGem.SetActive(false);
        EpicGem.SetActive(false);
        RareGem.SetActive(false);
        CommonGem.SetActive(false);
    }
    public void show(){

		if (grid != null) {
			grid.disableAllParticles ();
						}

		zoomCardRowIsOn = true;
        ShowTween = GetComponent<CanvasGroup> ().DOFade (1, 0.6f);
		ShowTween.Play();
    }


    public void hide(){

        if (grid != null) {
			grid.enableAllParticles ();
						}

		hideAllRarityFX ();

        zoomCardRowIsOn = false;
        // Stopping the fade-in keeps it from competing with the fade-out when hide follows show
        // within 0.6 seconds.
        if (ShowTween != null) {
            ShowTween.Kill();
        }
        HideTween = GetComponent<CanvasGroup>().DOFade(0, 0.2f);
		HideTween.Play();
    }

}
