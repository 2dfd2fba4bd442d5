/*
 * Runs a modal that reveals one rewarded card. show loads the card's data into a BigCardView,
 * hides the continue button, sets the reason label and starts the reveal, flare and circle tweens,
 * with the reward sound scheduled 0.1 s later on the core timer. The reveal fades the reward block
 * in, shakes the board camera, restarts the particles, then floats the card and brings the
 * continue button back with controls enabled. hide runs the completion callback at most once and
 * deactivates the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using welvalin.ui;
using welvalin.core;
using welvalin.util;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq.Expressions;
using obsaren.game;
using I2.Loc;

public class RewardModalScreen : ScreenBase {

	[SerializeField]
	public Text ReasonRewarding;
	[SerializeField]
	public GameObject lensFlareTitle;
	[SerializeField]
	public GameObject textLightTitle;
	[SerializeField]
	public GameObject actionParticleCard;
	[SerializeField]
	public GameObject blockReward;
	[SerializeField]
	public GameObject cardName;
	[SerializeField]
	public GameObject cardText;
	[SerializeField]
	public GameObject circle1;
	[SerializeField]
	public GameObject circle2;
	[SerializeField]
	public GameObject CountCards;
	[SerializeField]
	public Text TextCountCards;
	[SerializeField]
	public GameObject buttonContinue;
	[SerializeField]
	public GameObject PointerHand;

	private int totalRewardsGiven;
	/// <summary>
	/// Set from the list given to addCardsReward and displayed by updateCardCounter.
	/// </summary>
	private int totalRewardsCards;

	/** The type of reward. Can be "game", "mission", "share" or "store". */
	private string typeReward;
	private string textReward;

	private string gameMode;

	// Card to reveal
	CardsDDBBDataStructure cardToShow;

	// Card rewarded and data
	public GameObject card; // The card to cover
	/// <summary>
	/// Taken from the looked-up card data, not the argument; it builds the localization keys for
	/// name and skill text.
	/// </summary>
	string currentCardId;

	// Action to execute on complete
	Action OnCompleted;

	[HeaderAttribute("Audio")]
	[SerializeField]
	private AudioClip cardReward;
	bool pressed = false;

	public void show(string cardToReward, Action oncomplete) {
		base.gameObject.SetActive(true);
		// The selected game mode goes to analytics under "gameModeShown".
		gameMode = Singleton<UserDataController>.instance.getGameModeSelected().ToString();
		MPAnalytics.sendEvent("NumberOfRewardsGiven", new Dictionary<string, System.Object>(){
			{"gameModeShown", gameMode}
		});

		// The timer hands back this screen as context, and the delegate casts it to reach the
		// private method.
		Core.instance.timer.StartTimer(0.1f, this, delegate(TimerClass cacheAction) {
			(cacheAction.context as RewardModalScreen).playMusicReward();
		});
		buttonContinue.GetComponent<Button>().interactable = false;

		cardToShow = Singleton<UserDataController>.instance.cardsDDBB.GetCardDDBBStructure(cardToReward);
		currentCardId = cardToShow.Id;
		card.GetComponent<BigCardView>().changeCardData(cardToShow);
		// Stops tweens still running on the card so the reveal's moves and scale start from a
		// clean state.
		card.transform.DOKill();

		// Get the default text for the reward.
		typeReward = "game";
		textReward = "default";
		OnCompleted = oncomplete;

		// The button is hidden instantly and controls are disabled for the whole reveal.
		showButtonContinue(false);

		updateReasonRewarding(typeReward, textReward);
		// Particles stay stopped until 0.2 s after the reveal block starts fading in.
		AnimatePullCard(false);
		showNextCard();
		animateFlares();
		animateCircles();
	}

	protected override void OnOpenFinished() {
		base.OnOpenFinished();
		EnableControls();
	}

	protected override void OnCloseFinished() {
		base.OnCloseFinished();
		DisableControls();
	}

	public override void EnableControls() {
		base.EnableControls();
	}

	public override void DisableControls() {
		base.DisableControls();
	}

	private void playMusicReward()
	{
		Singleton<SoundsGamePool>.instance.PlaySound(cardReward);
	}

	private void addCardsReward(List<CardsDDBBDataStructure> cardsToReward)  {
		totalRewardsCards = cardsToReward.Count;	
		updateCardCounter();
		UnityEngine.Debug.Log("[!] Total rewards given: " + totalRewardsCards + string.Empty);
		base.gameObject.SetActive(true);
	}

	// Update the card title and text
	private void updateCardText() {
		// Keys are "Cards/<id>" and "CardsSkills/<id>".
		cardName.GetComponent<Text>().text = ScriptLocalization.Get("Cards/" + currentCardId);
		cardText.GetComponent<Text>().text = ScriptLocalization.Get("CardsSkills/" + currentCardId);
	}

	// Update the card counter (animated) after reward received.
	private void updateCardCounter()  {
		// The counter shrinks to zero, its text is swapped while invisible, then it grows back
		// after 0.2 s, about 0.6 s overall.
		CountCards.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBounce).OnComplete(delegate()  {
			TextCountCards.text = totalRewardsCards.ToString();
			CountCards.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.InBounce).SetDelay(0.2f);
		});
	}

	// Animates the particles before tap the card
	private void AnimatePullCard(bool active) {
		if (active) {
			// Stop before Play restarts the effect from the beginning even if it was already
			// running.
			actionParticleCard.GetComponent<ParticleSystem>().Stop();
			actionParticleCard.GetComponent<ParticleSystem>().Play();
		}
		else {
			actionParticleCard.GetComponent<ParticleSystem>().Stop();
		}
	}

	// Animates the card when is about to reveal
	private void showCardAnimated() {
		blockReward.SetActive(false);
		card.SetActive(true);

		float timeAnim = 0.3f;
		float delayAnim = 0.1f;
		Ease easeType = Ease.OutBack;

		Vector3 rotationAmount = new Vector3(0f, 360f, 0f);
		Vector3 scaleAmount = new Vector3(1.3f, 1.3f, 1.3f);
		// The card slides to the local origin and grows to 1.3 over 0.3 s.
		card.transform.DOLocalMoveX(0f, timeAnim);
		card.transform.DOLocalMoveY(0f, timeAnim);
		card.transform.DOScale(scaleAmount, timeAnim);

		// This 0.1 s fade to zero finishes just as the next fade, delayed 0.1 s, starts raising
		// alpha to 1 over 0.3 s.
		blockReward.GetComponent<CanvasGroup>().DOFade(0F, 0.1F);

		// Animate the appeareance
		blockReward.GetComponent<CanvasGroup>().DOFade(1F, timeAnim).SetEase(easeType).SetDelay(delayAnim).OnStart(delegate()
		{
			// OnStart fires only when the delayed fade actually begins, so the camera shake lines
			// up with the block's appearance.
			blockReward.SetActive(true);
			blockReward.transform.DOLocalMoveY(0f, timeAnim).SetEase(easeType);

			BoardController.instance.ShakeBoardCam();
			Core.instance.timer.StartTimer(0.2f, this, delegate(TimerClass cacheAction)  {
				(cacheAction.context as RewardModalScreen).AnimatePullCard(true);
			});
		})
			.OnComplete (delegate() {
				// The yoyo float starts from the position reached by the 0.3 s move, offsetting by
				// 10 units over 1.5 s. show() kills these loops before the next showing.
				card.transform.DOLocalMoveX (card.transform.localPosition.x + 10f, timeAnim * 5f).SetLoops (-1, LoopType.Yoyo);
				card.transform.DOLocalMoveY (card.transform.localPosition.y + 10f, timeAnim * 5f).SetLoops (-1, LoopType.Yoyo);
				// Controls are re-enabled here, once the reveal has finished.
				showButtonContinue (true);
				pressed = false;
			});
	}

	// Animates the card when hide it
	private void hideCardAnimated(Action onComplete) {
		float hideTime = 0.4f;
		float endDelay = 0.2f;
		Ease easeType = Ease.InBounce;

		// Animate to hide
		blockReward.GetComponent<CanvasGroup>().DOFade(0F, hideTime);
		// onComplete runs only after the 0.4 s scale tween ends and the card has been deactivated.
		blockReward.transform.DOScale(Vector3.zero, hideTime).OnComplete(() => 
		{
			card.SetActive(false);
			onComplete();
		});
	}

	private void showButtonContinue(bool active) {
		if(active) {
			EnableControls();
			// The button is clickable at once but fades in only after 2.5 s, then pulses between
			// alpha 1 and 0.7 each second.
			buttonContinue.GetComponent<Button>().interactable = true;
			buttonContinue.GetComponent<CanvasGroup>().DOFade(1F, 0.5f).SetDelay(2.5f).SetEase(Ease.InSine).OnComplete(() => {
				buttonContinue.GetComponent<CanvasGroup>().DOFade(0.7F, 1f).SetLoops(-1, LoopType.Yoyo);
				animatePointerHand();
			});
		}
		else {
			DisableControls();
			buttonContinue.GetComponent<Button>().interactable = false;
			// Killing first stops a pending delayed fade-in from bringing the button back after it
			// is hidden.
			buttonContinue.GetComponent<CanvasGroup>().DOKill();
			buttonContinue.GetComponent<CanvasGroup>().DOFade(0F, 0f);
		}
	}

	private void animatePointerHand() {
		PointerHand.transform.DOKill();
		// After the button's 3 s fade-in plus this 3 s delay, the hand appears about 6.3 s into
		// showing the button, then pulses between 1 and 0.7.
		PointerHand.transform.DOScale(Vector3.one, 0.3f).SetDelay(3).SetEase(Ease.InBack).OnComplete (() => {
			PointerHand.transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.7f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InBack);
		});
	}

	private void animateFlares() {

		Debug.Log("Activate FX rewarding");

		// Killing before restarting keeps repeated show calls from stacking infinite loops.
		textLightTitle.GetComponent<CanvasGroup>().DOKill();
		lensFlareTitle.GetComponent<CanvasGroup>().DOKill();
		textLightTitle.GetComponent<CanvasGroup>().DOFade(0.7F, 1F).SetLoops(-1, LoopType.Yoyo);
		lensFlareTitle.GetComponent<CanvasGroup>().DOFade(0.5F, 1.4F).SetLoops(-1, LoopType.Yoyo).SetDelay(0.4F);
	}

	private void animateCircles() {
		// Both circles swing between their start rotation and 100 degrees on Z, over 1 s and 2 s
		// respectively.
		Vector3 rotationAmmount = new Vector3(0, 0, 100);
		float circle1Time = 1f;
		float circle2Time = 2f;
		float circle3Time = 0.7f;

		circle1.GetComponent<RectTransform>().DOKill();
		circle2.GetComponent<RectTransform>().DOKill();
		circle1.GetComponent<RectTransform>().DORotate(rotationAmmount, circle1Time).SetLoops(-1, LoopType.Yoyo);
		circle2.GetComponent<RectTransform>().DORotate(rotationAmmount, circle2Time).SetLoops(-1, LoopType.Yoyo);
	}

	private void hideAnimated()  {
	}

	private void updateMetricReward() {
		// Analytics reports acceptance under "AcceptedGameMode", separate from the "gameModeShown"
		// sent by show.
		totalRewardsGiven++;
		gameMode = Singleton<UserDataController>.instance.getGameModeSelected().ToString();
		MPAnalytics.sendEvent("NumberOfRewardsGiven", new Dictionary<string, System.Object>()
		                      {
			{"AcceptedGameMode", gameMode}
		});
	}

	public void updateReasonRewarding(string reason, string text) {
		// Reasons match exactly; an unknown reason leaves the label unchanged. "mission" reuses
		// the game label key, and mission, store and share append the given text after a space.
		if (reason == "game") {
			ReasonRewarding.text = ScriptLocalization.Get("UI/RewardWinLabelGame").ToUpper();
		}
		if (reason == "mission") {
			ReasonRewarding.text = ScriptLocalization.Get ("UI/RewardWinLabelGame") + " " + text + " ".ToUpper ();
		}
		if (reason == "store") {
			ReasonRewarding.text = ScriptLocalization.Get("UI/RewardWinLabelStore") + " " + text + " ".ToUpper();
		}
		if (reason == "share") {
			ReasonRewarding.text = ScriptLocalization.Get("UI/RewardWinLabelShare") + " " + text + " ".ToUpper();
		}
	}

	private void buttonContinuePressed() {
		hide();
	}

	private void showNextCard() {
		showCardAnimated();
		updateCardText();
	}

	public void hide() {
		DisableControls();
		// The callback is cleared after it runs, so a second hide does not invoke it again.
		if (OnCompleted != null) {
			OnCompleted();
			OnCompleted = null;
		}

		base.gameObject.SetActive(false);
	}
}
