/*
 * Runs the pack-opening sequence: the chosen pack model grows and shakes, reward cards burst out
 * to layout slots, and once enough cards are flipped the pack screen is told the pack is open.
 * OpenPack starts the sequence and queues ExplosionStarts and then hidePack on the core timer, and
 * each RewardCard calls cardFlipped when its flip ends. FillCardsIntoPack must run first so each
 * card has its data, and ResetPackObjects restores scales, flips and the counter so the sequence
 * can run again.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using welvalin.core;
using welvalin.util;
using welvalin;
using UnityEngine.SceneManagement;
using obsaren.API;
using obsaren.UI;

public class PackAnimatorController : MonoBehaviour
{
	#region "public properties"
	/// <summary>
	/// Flip count that triggers AllCardsFlipped; it is compared with the flip counter, not with
	/// RewardCards.Count.
	/// </summary>
	public int 							numberOfRewardCards					= 4;
	public Camera						Cam;
	public PackOpenScreen				PackOpenScreen;
	public List<Transform> 				FinalCardsPosPanoramic;
	public List<Transform>				FinalCardsPosSquared;
	public List<GameObject>				RewardCards;
	public GameObject 					CardPack;
	public GameObject 					CardPackVanilla;
	public GameObject					CardPackOutcast;
	public Mesh 						CardPack_classic_mesh;
	public Mesh 						CardPack_outcasters_mesh;
	public Texture 						CardPack_classic_texture;
	public Texture 						CardPack_outcasters_texture;
	public ParticleSystem				ExplosionParticles;
	[SerializeField]
	public float						packOpenAnimationDuration			=	2f;
	public bool							reset;
	#endregion

	#region "private properties"
	/// <summary>
	/// Passed as the duration of each card's presentation tweens, not as a start delay.
	/// </summary>
	private	float						cardsTweenDelay						=	1f;
	private	Vector3						cardsInitScale				 		=	Vector3.zero;
	private	Vector3						packInitScale 						=	Vector3.zero;
	private Vector3 					cardsFinalScalePanoramic 			= 	new Vector3(7f,7f,7.5f);
	private Vector3 					cardsFinalScaleSquared	 			= 	new Vector3(5f,5f,5.5f);
	private Vector3						packFinalScale						= 	new Vector3(2f,2f,2f);
	private	List<int>					packCardsID							=	new List<int>();
	private int							totalCardsFliped;
	#endregion
	[Header("Audio")]
	[SerializeField]
	private AudioClip					packOpenBoom;
	[SerializeField]
	private AudioClip					cardDeploy;
	public GameObject PackFather;

	void Start()
	{
		if (Cam == null)
		{
			Cam = FindObjectOfType<Camera>();
		}
		// Captured once so ResetPackObjects can restore them; RewardCards must be non-empty, and
		// every card is reset to the first card's scale.
		cardsInitScale = RewardCards[0].transform.localScale;
		packInitScale = PackFather.transform.localScale;
		ExplosionParticles.gameObject.SetActive(false);

		for (int i=0; i<RewardCards.Count; i++)
		{
			RewardCards[i].SetActive(false);
		}
	}

	public int GetTotalRewardCards()
	{
		return numberOfRewardCards;
	}

	public void ResetPackObjects()
	{
		for (int i=0; i<RewardCards.Count; i++)
		{
			RewardCards[i].GetComponent<RewardCard>().KillTweens();
			RewardCards[i].GetComponent<RewardCard>().Unflip();
			RewardCards[i].transform.localScale = cardsInitScale;
			RewardCards[i].SetActive(false);
		}
		PackFather.transform.localScale = packInitScale;
		// Deactivates whichever pack OpenPack last selected.
		CardPack.SetActive(false);

		ExplosionParticles.gameObject.SetActive(false);
		// Zeroing the counter lets cardFlipped reach numberOfRewardCards again on the next
		// opening.
		totalCardsFliped = 0;
	}

	public void cardFlipped()
	{
		totalCardsFliped += 1;
		// Uses equality, so the screen is notified once per opening as long as the counter is
		// reset in between; flips past the target do nothing.
		if (totalCardsFliped == numberOfRewardCards)
		{
			AllCardsFlipped();
		}
	}

	private void AllCardsFlipped()
	{
		PackOpenScreen.SetPackAsOpened();
	}

	public void FillCardsIntoPack(List<CardDataServer> cardsIDs)
	{
		// cardsIDs must hold at least RewardCards.Count entries; extra entries are ignored.
		for (int i=0; i<RewardCards.Count; i++)
		{
			RewardCards[i].GetComponent<RewardCard>().SetupCard(cardsIDs[i].Id);
		}
	}

	public void OpenPack(E_GameExpansions expansion)
	{
		if (expansion == E_GameExpansions.OUTCAST)
		{
			CardPack = CardPackOutcast;
		} else {
			CardPack = CardPackVanilla;
		}
		CardPack.SetActive(true);

		ShakeAndScalePack();

		// HIGH COUPLING!!! BEWARE!
		Core.instance.timer.StartTimer(packOpenAnimationDuration-0.5f, this, (cacheaction) => { (cacheaction.context as PackAnimatorController).ExplosionStarts();});
		// With the default duration of 2, the cards burst out at 1.5 seconds while the pack is
		// still growing, and the pack is hidden at 2 seconds, when the scale tween ends.
		Core.instance.timer.StartTimer(packOpenAnimationDuration, this, (cacheaction) => { (cacheaction.context as PackAnimatorController).hidePack();});
		SoundsGamePool.instance.PlaySound(packOpenBoom);
	}

	public void ShakeAndScalePack()
	{
		// This is hardcoded to match the animation time of the Explode scale 
		PackFather.transform.DOScale(packFinalScale, packOpenAnimationDuration).SetEase(Ease.Linear);
		PackFather.transform.DOShakeRotation(packOpenAnimationDuration, 25f, 2, 90f);
	}

	public void ExplosionStarts()
	{
		SoundsGamePool.instance.PlaySound(cardDeploy);
		Vector3 finalScale = Vector3.zero;

		List<Transform> posList = new List<Transform>();
		// 16:9 (about 1.78) and 16:10 (1.6) pick the panoramic slots and scale; 4:3 (about 1.33)
		// picks the squared ones. Each slot list needs an entry for every reward card.
		if (Cam.aspect >=  1.6f)
		{
			finalScale = cardsFinalScalePanoramic;
			posList = FinalCardsPosPanoramic;
		} else {
			finalScale = cardsFinalScaleSquared;
			posList = FinalCardsPosSquared;
		}

		for (int i=0; i<RewardCards.Count; i++)
		{
			RewardCards[i].GetComponent<RewardCard>().StartPresentationTweens(posList[i].position, finalScale, cardsTweenDelay);
		}
		ExplosionParticles.gameObject.SetActive(true);
		PackOpenScreen.CardsSpawned();
	}

	private void hidePack()
	{
		CardPack.SetActive(false);
	}

}
