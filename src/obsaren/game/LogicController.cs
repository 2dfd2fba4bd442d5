/*
 * Static helpers that card play, skills and drag handling use to reach the board through
 * BoardController.instance and the card database through Singleton<UserDataController>.instance.
 * Most row helpers look up the row's CardsController and return -1, 0f, false, null or an empty
 * list, or do nothing, when given E_Row.NONE. Card creation and transformation load a faction
 * material and a card texture from Resources, then run dissolve, scale and move tweens whose last
 * callbacks hand control back to the caller. Skill requirement checks build a target list from the
 * field rows and narrow it through a ref parameter, so their three passes share one list.
 * Reporting a played card sends three analytics events and a backend update, and answers the
 * caller through an Action<bool>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using welvalin.util;
using obsaren.assets;
using obsaren.match.networking.commands.entities;
using welvalin.util.log;
using obsaren.bigbang.assetreloader;
using UnityEngine;

namespace obsaren.game
{
	/// <summary>
	/// Every member is static and reads shared game state from the board and user-data singletons,
	/// so calls need those instances to exist first.
	/// </summary>
	public static class LogicController
	{
		private static E_Row _LastProcesedPredictedRow;

		/// <summary>
		/// Changes the caller's list in place: any card whose HP is zero or below is dropped, and
		/// nothing new is returned.
		/// </summary>
		public static void RemoveDeadTargets(List<CardController> possibleTargetCards)
		{
			possibleTargetCards.RemoveAll((CardController item) => item.GetHP() <= 0);
		}

		/// <summary>
		/// The asset path is GameConstants.CardsPath followed directly by the id. Resources.Load
		/// returns null when no texture exists at that path.
		/// </summary>
		public static Texture LoadCardImage(string cardID)
		{
			return Resources.Load<Texture>(GameConstants.CardsPath + cardID);
		}

		/// <summary>
		/// Callers pass a faction enum's ToString(), so the material must be stored under
		/// GameConstants.CardBackPath with exactly that enum name.
		/// </summary>
		public static Material LoadCardMaterial(string factionName)
		{
			return Resources.Load<Material>(GameConstants.CardBackPath + factionName);
		}

		/// <summary>
		/// Plays a transformation into the card with id toCard. From the start, the card shrinks to
		/// 30% after 0.7s over 0.3s and then grows back over 0.3s, while the dissolve begins after
		/// 0.3s. When the dissolve ends, the new data is applied and the card dissolves back in.
		/// onComplete goes to ReverseDissolve, so it runs at the end of the animation, not when
		/// this method returns. HideAllTargets runs at once, before any of these tweens finish.
		/// </summary>
		public static void TransformCard(CardController card, string toCard, Action onComplete)
		{
			float dissolveTime = 0.5f;
			float dissolveDelay = 0.3f;
			float dissolveSpeed = 0.3f;
			float scaledown = 0.3f;
			float downDelay = 0.7f;
			float scaleTime = 0.3f;
			float shakeCardsScaleTime = 0.4f;
			float shakeCardsScaleDelay = 0.4f;
			card.PlaySoundDissolveDown();
			// Read before the shrink starts, so the restore tween returns to the original scale.
			// With scale 1, the card goes to 0.3 and back to 1.
			Vector3 cardScale = card.transform.localScale;
			card.transform.DOScale(cardScale * scaledown, scaleTime).SetDelay(downDelay).OnComplete(delegate
			{
				card.transform.DOScale(cardScale, scaleTime);
			});
			card.healthTextShow(true);
			// Everything inside this callback runs only once the dissolve-out finishes, so the
			// swap happens while the card is hidden.
			card.Dissolve(dissolveTime, dissolveSpeed, dissolveDelay, delegate
			{
				// When toCard is not in the database, the else branch still replays the reappear
				// effects but keeps the card's current data.
				CardData data = Singleton<UserDataController>.instance.cardsDDBB.GetCard(toCard);
				if (data != null)
				{
					// The card back comes from the new card's own faction. CreateNewCard picks the
					// material from the owner's faction instead.
					Material mat = LogicController.LoadCardMaterial(data.faction.ToString());
					Texture texture = LogicController.LoadCardImage(data.id);
					// Position id, owner and row are read back from the card itself, so it keeps
					// its slot and only its data, material and texture change.
					card.UpdateCardWithNewData(card.GetPositionID(), card.who, card.GetRow(), data, mat, texture);
					card.PlaySoundDissolveUp();
					card.DoShakeScale(shakeCardsScaleTime, shakeCardsScaleDelay, delegate
					{
						card.healthTextShow(true);
					});
					card.ReverseDissolve(dissolveTime, dissolveSpeed, 1f, onComplete);
					card.ActiveAllAttributesFX();
				}
				else
				{
					card.PlaySoundDissolveUp();
					card.DoShakeScale(shakeCardsScaleTime, shakeCardsScaleDelay, delegate
					{
						card.healthTextShow(true);
					});
					card.ReverseDissolve(dissolveTime, dissolveSpeed, 1f, onComplete);
					card.ActiveAllAttributesFX();
				}
			});
			HideAllTargets();
		}

		/// <summary>
		/// Same timeline as TransformCard, but the new CardData is passed in. data is read inside
		/// the dissolve callback without a null check, so it must not be null.
		/// </summary>
		public static void TransformFromCard(CardController card, int health, List<E_AttributeType> attributes, CardData data, Action onComplete)
		{
			float dissolveTime = 0.5f;
			float dissolveDelay = 0.3f;
			float dissolveSpeed = 0.3f;
			float scaledown = 0.3f;
			float downDelay = 0.7f;
			float scaleTime = 0.3f;
			float shakeCardsScaleTime = 0.4f;
			float shakeCardsScaleDelay = 0.4f;
			card.PlaySoundDissolveDown();
			Vector3 cardScale = card.transform.localScale;
			card.transform.DOScale(cardScale * scaledown, scaleTime).SetDelay(downDelay).OnComplete(delegate
			{
				card.transform.DOScale(cardScale, scaleTime);
			});
			card.healthTextShow(true);
			card.Dissolve(dissolveTime, dissolveSpeed, dissolveDelay, delegate
			{
				Material mat = LogicController.LoadCardMaterial(data.faction.ToString());
				Texture texture = LogicController.LoadCardImage(data.id);
				card.UpdateCardWithNewData(card.GetPositionID(), card.who, card.GetRow(), data, mat, texture);
				card.PlaySoundDissolveUp();
				card.DoShakeScale(shakeCardsScaleTime, shakeCardsScaleDelay, delegate
				{
					card.healthTextShow(true);
				});
				card.ReverseDissolve(dissolveTime, dissolveSpeed, 1f, onComplete);
				card.ActiveAllAttributesFX();
			});
			HideAllTargets();
		}

		/// <summary>
		/// ShowSkillFXArea takes a list of rows, so the single placement is wrapped in a one-item
		/// list.
		/// </summary>
		public static void ShowCardPredictor(E_Row cardPlacement)
		{
			List<E_Row> _rowToShowFx = new List<E_Row>();
			_rowToShowFx.Add(cardPlacement);
			GameFXController.Instance.ShowSkillFXArea("PredictorFX", _rowToShowFx, null);
		}

		/// <summary>
		/// For a RIVAL card, LOCAL_FIELD and RIVAL_FIELD swap places. For a LOCAL card, every row
		/// comes back as given. Hands and NONE are returned unchanged either way. Example: (RIVAL,
		/// LOCAL_FIELD) gives RIVAL_FIELD.
		/// </summary>
		public static E_Row invertRowsByWho(E_CardWho who, E_Row row)
		{
			E_Row newRow = row;
			if (who == E_CardWho.LOCAL)
			{
				if (newRow == E_Row.LOCAL_FIELD)
				{
					newRow = E_Row.LOCAL_FIELD;
				}
				else if (newRow == E_Row.RIVAL_FIELD)
				{
					newRow = E_Row.RIVAL_FIELD;
				}
			}
			else if (newRow == E_Row.LOCAL_FIELD)
			{
				newRow = E_Row.RIVAL_FIELD;
			}
			else if (newRow == E_Row.RIVAL_FIELD)
			{
				newRow = E_Row.LOCAL_FIELD;
			}
			return newRow;
		}

		/// <summary>
		/// Clears both highlight kinds on the two field rows only. Hand rows are not touched.
		/// </summary>
		public static void HideAllTargets()
		{
			BoardController.instance.GetRow(E_Row.LOCAL_FIELD).HideAsPossibleTarget();
			BoardController.instance.GetRow(E_Row.RIVAL_FIELD).HideAsPossibleTarget();
			BoardController.instance.GetRow(E_Row.LOCAL_FIELD).HideAsPossibleRivalTarget();
			BoardController.instance.GetRow(E_Row.RIVAL_FIELD).HideAsPossibleRivalTarget();
		}

		/// <summary>
		/// Moves a card from its current row to the end of row to, with an animated arc. The card
		/// must currently sit in a row other than NONE, because the card that the removal returns
		/// is used without a null check.
		/// </summary>
		public static void RepositionCardToRow(CardController cardToMove, E_Row to, Action<E_Row, E_Row> oncompleteMovements = null)
		{
			// Computed before the move, because the check reads the card's current row, which
			// changes once the card is added to the destination.
			bool showAttributes = CheckIfNeedToShowAttributesFX(cardToMove, to);
			// Ownership follows the side of the destination, so a card moved onto the other side's
			// field or hand changes owner.
			if (to == E_Row.LOCAL_FIELD || to == E_Row.LOCAL_HAND)
			{
				if (cardToMove.who == E_CardWho.RIVAL)
				{
					cardToMove.SetWho(E_CardWho.LOCAL);
				}
			}
			else if ((to == E_Row.RIVAL_FIELD || to == E_Row.RIVAL_HAND) && cardToMove.who == E_CardWho.LOCAL)
			{
				cardToMove.SetWho(E_CardWho.RIVAL);
			}
			// Only a rival card in the rival hand shows its back. Every other destination shows
			// the face.
			if (cardToMove.who == E_CardWho.RIVAL && to == E_Row.RIVAL_HAND)
			{
				cardToMove.ShowCardBack(true);
			}
			else
			{
				cardToMove.ShowCardBack(false);
			}
			CardController removeCard = LogicController.RemoveCardFromRow(cardToMove.GetRow(), cardToMove.uniqueId);
			// The count is taken after the removal, so the new index is one past the destination's
			// last card. Example: a row holding 3 cards gives index 3.
			int positionId = LogicController.GetNumberOfCardsOnRow(to);
			E_Row previousRow = removeCard.GetRow();
			LogicController.AddCardIntoPosition(removeCard, positionId, to);
			// The destination's active-card position, with y and z set to 0 by
			// GetPositionInRowForActiveCard.
			Vector3 posInrow = LogicController.GetPositionInRowForActiveCard(to);
			Vector3 finalpos = posInrow;
			Vector3 midPoint = finalpos - removeCard.GetCurrentLocalPosition();
			midPoint.Normalize();
			// The midpoint sits 0.1 to the right of the target x, is lifted to y 0.4, and takes
			// the z halfway between the card's current z and the target z. Example: current z 2
			// and target z 0 give a mid z of 1.
			midPoint.x = posInrow.x + 0.1f;
			midPoint.y = 0.4f;
			midPoint.z = finalpos.z + (removeCard.GetCurrentLocalPosition().z - finalpos.z) / 2f;
			// A target x of exactly 0 keeps its value. Any other x moves 0.5 to the right.
			if (finalpos.x != 0f)
			{
				finalpos.x += 0.5f;
			}
			// The timeline runs from the call. The card moves to the midpoint over 0.6s, spins a
			// full turn from 0.4s to 0.8s, shakes from 0.7s, and lands with a 0.4s move that
			// starts at 1.3s, about 1.7s in total.
			removeCard.MoveToLocal(midPoint, 0.6f, 0f, Ease.InOutExpo, null, null);
			float currentRotation = cardToMove.transform.localRotation.eulerAngles.z;
			removeCard.DoLocalRotate(new Vector3(0f, 0f, currentRotation + 360f), 0.4f, 0.4f, Ease.Linear, null, null);
			removeCard.DoShakeScale(0.4f, 0.7f);
			removeCard.MoveToLocal(finalpos, 0.4f, 1.3f, Ease.OutExpo, null, delegate
			{
				// Attribute effects turn on for a move from hand to field, and turn off for any
				// move into a hand. A field-to-field move leaves them as they are.
				if (showAttributes)
				{
					cardToMove.ActiveAllAttributesFX();
				}
				else if (to == E_Row.LOCAL_HAND || to == E_Row.RIVAL_HAND)
				{
					cardToMove.DisableAllAttributesFX();
				}
				// The callback gets the row the card left and the row it reached. The captured
				// variable is then cleared, so the callback runs once.
				if (oncompleteMovements != null)
				{
					oncompleteMovements(previousRow, to);
					oncompleteMovements = null;
				}
			});
		}

		/// <summary>
		/// True only for a move from either hand onto either field.
		/// </summary>
		public static bool CheckIfNeedToShowAttributesFX(CardController cardToMove, E_Row destination)
		{
			if (cardToMove.GetRow() == E_Row.LOCAL_HAND || cardToMove.GetRow() == E_Row.RIVAL_HAND)
			{
				if (destination == E_Row.LOCAL_FIELD || destination == E_Row.RIVAL_FIELD)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the preview texts and shows them through BoardController, then calls onComplete
		/// right away, without waiting.
		/// </summary>
		public static void ShowCardPreview(CardController card, Action onComplete)
		{
			string cardSubtypes = string.Empty;
			// Each subtype is added after a space, so two subtypes produce a string like " A B",
			// with a leading space.
			foreach (E_CardSubType subtype in card.GetCardSubTypes())
			{
				cardSubtypes = cardSubtypes + " " + subtype.ToString();
			}
			// The name and skill text are looked up by card id. An empty skill text is replaced by
			// a message telling which key to add.
			string actualLanguage = Singleton<UserDataController>.instance.cardsDDBB.cardsName[card.GetId()];
			string actualLanguageAttribute = Singleton<UserDataController>.instance.cardsDDBB.cardsSkillsName[card.GetId()];
			if (actualLanguageAttribute == string.Empty)
			{
				actualLanguageAttribute = "Please Add " + actualLanguage + " Key to I2/CardsSkills !";
			}
			string cardFaction = card.GetCardFaction().ToString();
			string cardhp = card.GetHP().ToString();
			// A card whose HP is 0 shows "SP" instead of a number.
			if (cardhp == "0")
			{
				cardhp = "SP";
			}
			BoardController.instance.ShowCardPreview(card, actualLanguageAttribute, actualLanguage, cardSubtypes, cardFaction, cardhp, false);
			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Reports a played card. cardId must resolve in cardsDDBB, because the card's rarity is
		/// read with no null check.
		/// </summary>
		public static void SendCardPlayedVelneo(BoardUI boardUI, string cardId, int ia, Action<bool> onComplete)
		{
			int playerBout1Score = boardUI.GetPlayerScoreForBout(0);
			int rivalBout1Score = boardUI.GetRivalScoreForBout(0);
			int playerBout2Score = boardUI.GetPlayerScoreForBout(1);
			int rivalBout2Score = boardUI.GetRivalScoreForBout(1);
			int playerCurrentScore = boardUI.GetCurrentPlayerScore();
			int rivalCurrentScore = boardUI.GetCurrentRivalScore();
			// Each score string is "player-rival". Rounds 1 and 2 come from bout indexes 0 and 1,
			// and round 3 from the current score. Example: 12 and 8 give "12-8".
			string round1Score = playerBout1Score.ToString() + "-" + rivalBout1Score.ToString();
			string round2Score = playerBout2Score.ToString() + "-" + rivalBout2Score.ToString();
			string round3Score = playerCurrentScore.ToString() + "-" + rivalCurrentScore.ToString();
			string boutsWon = boardUI.GetCurrentBoutLocalWinner().ToString() + "-" + boardUI.GetCurrentBoutRivalWinner().ToString();
			CardData card = Singleton<UserDataController>.instance.cardsDDBB.GetCard(cardId);
			bool onlineGame = Globals.CheckForValue(E_GlobalsToCheck.IS_ONLINE_GAME);
			string scoreDiffRange = string.Empty;
			int playerTotal = boardUI.GetPlayerTotalScore();
			int rivalTotal = boardUI.GetRivalTotalScore();
			// The bucket comes from the absolute difference of the total scores. Example: 30
			// against 5 gives 25, so the bucket is "11-25". 101 or more gives ">100".
			int scoreDiff = Mathf.Abs(playerTotal - rivalTotal);
			if (scoreDiff < 11)
			{
				scoreDiffRange = "0-10";
			}
			else if (scoreDiff > 10 && scoreDiff < 26)
			{
				scoreDiffRange = "11-25";
			}
			else if (scoreDiff > 25 && scoreDiff < 51)
			{
				scoreDiffRange = "26-50";
			}
			else if (scoreDiff > 50 && scoreDiff < 101)
			{
				scoreDiffRange = "51-100";
			}
			else
			{
				scoreDiffRange = ">100";
			}
			int localHandCount = GetNumberOfCardsOnRow(E_Row.LOCAL_HAND);
			int rivalHandCount = GetNumberOfCardsOnRow(E_Row.RIVAL_HAND);
			// Local hand size minus rival hand size. Example: 3 against 9 gives -6, which is "<
			// -5". -5 to -1 falls in "-5 to 0", 0 to 4 in "0-5", and 5 or more in ">5".
			int cardsDiff = localHandCount - rivalHandCount;
			string cardsDiffRange = string.Empty;
			if (cardsDiff < -5)
			{
				cardsDiffRange = "< -5";
			}
			else if (cardsDiff >= -5 && cardsDiff < 0)
			{
				cardsDiffRange = "-5 to 0";
			}
			else if (cardsDiff >= 0 && cardsDiff < 5)
			{
				cardsDiffRange = "0-5";
			}
			else if (cardsDiff >= 5)
			{
				cardsDiffRange = ">5";
			}
			// The empty strings around each value only turn it into a string. The three events
			// share rarity, card id and both buckets, and differ in the extra key they carry.
			MPAnalytics.sendEvent("CardPlayedByRarity", new Dictionary<string, object>
			{
				{
					"Rarity",
					string.Empty + card.rarity.ToString() + string.Empty
				},
				{
					"CardPlayedId",
					string.Empty + cardId + string.Empty
				},
				{
					"cardsDiff",
					string.Empty + cardsDiffRange + string.Empty
				},
				{
					"ScoreDifference",
					string.Empty + scoreDiffRange + string.Empty
				}
			});
			MPAnalytics.sendEvent("CardPlayedByBout", new Dictionary<string, object>
			{
				{
					"BoutNumber",
					string.Empty + boardUI.GetCurrentBout().ToString() + string.Empty
				},
				{
					"Rarity",
					string.Empty + card.rarity.ToString() + string.Empty
				},
				{
					"CardPlayedId",
					string.Empty + cardId + string.Empty
				},
				{
					"cardsDiff",
					string.Empty + cardsDiffRange + string.Empty
				},
				{
					"ScoreDifference",
					string.Empty + scoreDiffRange + string.Empty
				}
			});
			// The GameMode value is the bool's text, "True" or "False".
			MPAnalytics.sendEvent("CardPlayedByGameMode", new Dictionary<string, object>
			{
				{
					"GameMode",
					string.Empty + onlineGame + string.Empty
				},
				{
					"Rarity",
					string.Empty + card.rarity.ToString() + string.Empty
				},
				{
					"CardPlayedId",
					string.Empty + cardId + string.Empty
				},
				{
					"cardsDiff",
					string.Empty + cardsDiffRange + string.Empty
				},
				{
					"ScoreDifference",
					string.Empty + scoreDiffRange + string.Empty
				}
			});
			// Both callbacks capture the same onComplete variable. Clearing it in one stops any
			// later call from the other, so the caller is answered once.
			BackEndManager.Instance.UpdateGame(Singleton<UserDataController>.instance.gameID, cardId, ia, round1Score, round2Score, round3Score, boutsWon, delegate(string response)
			{
				// Runs on every response, before the response is parsed.
				Singleton<UserDataController>.instance.SetDefaultLang();
				BackEndManager.ResponseUpdateGame responseObject = null;
				try
				{
					responseObject = JsonUtility.FromJson<BackEndManager.ResponseUpdateGame>(response);
				}
				catch (Exception)
				{
					Debug.LogError("CANNOT SEND CARD PLAYED TO SERVER");
				}
				// A parse exception or a null result reports false.
				if (responseObject == null && onComplete != null)
				{
					onComplete(false);
					onComplete = null;
				}
				if (responseObject != null)
				{
					// Only a Success value of 1 counts as success. Any other value reports false.
					if (responseObject.Success == 1)
					{
						if (onComplete != null)
						{
							onComplete(true);
							onComplete = null;
						}
					}
					else if (onComplete != null)
					{
						onComplete(false);
						onComplete = null;
					}
				}
			}, delegate(bool noInternet)
			{
				// A failure callback with noInternet false leaves the caller without an answer.
				if (noInternet && onComplete != null)
				{
					onComplete(false);
					onComplete = null;
				}
			});
		}

		/// <summary>
		/// Takes a card from the board pool and sets it up. It returns null when data is null or
		/// the pool gives no card.
		/// </summary>
		public static CardController CreateNewCard(CardData data, int indexPosition, E_CardWho who, E_Row to)
		{
			CardController cc = null;
			if (data != null)
			{
				cc = BoardController.instance.GetCardFromPool();
				if (cc != null)
				{
					// The card back follows the owner's faction from user data, not the faction of
					// the card's own data.
					E_CardFaction faction = E_CardFaction.NEUTRAL;
					if (who == E_CardWho.LOCAL)
					{
						faction = Singleton<UserDataController>.instance.playerCardsFaction;
					}
					else
					{
						faction = Singleton<UserDataController>.instance.rivalCardsFaction;
					}
					Material mat = LogicController.LoadCardMaterial(faction.ToString());
					Texture texture = LogicController.LoadCardImage(data.id);
					// Every created card gets a new unique id from IdGenerator, which later
					// lookups such as GetCardFromBoardWithUniqueId match against.
					cc.Init(IdGenerator.GetNewId(), indexPosition, who, to, mat, texture, data);
					// Parks the card at (5000, 5000, 0), away from the board, until a caller moves
					// it into place.
					cc.SetPosition(new Vector3(5000f, 5000f, 0f));
				}
			}
			return cc;
		}

		/// <summary>
		/// Runs the same steps as the overload above.
		/// </summary>
		public static CardController CreateNewCard(CardData data, int indexPosition, int health, List<E_AttributeType> attributes, E_CardWho who, E_Row to)
		{
			CardController cc = null;
			if (data != null)
			{
				cc = BoardController.instance.GetCardFromPool();
				if (cc != null)
				{
					E_CardFaction faction = E_CardFaction.NEUTRAL;
					if (who == E_CardWho.LOCAL)
					{
						faction = Singleton<UserDataController>.instance.playerCardsFaction;
					}
					else
					{
						faction = Singleton<UserDataController>.instance.rivalCardsFaction;
					}
					Material mat = LogicController.LoadCardMaterial(faction.ToString());
					Texture texture = LogicController.LoadCardImage(data.id);
					cc.Init(IdGenerator.GetNewId(), indexPosition, who, to, mat, texture, data);
					cc.SetPosition(new Vector3(5000f, 5000f, 0f));
				}
			}
			return cc;
		}

		/// <summary>
		/// Returns null for NONE. Otherwise it returns whatever the row's own removal gives for
		/// that unique id.
		/// </summary>
		public static CardController RemoveCardFromRow(E_Row row, int uniqueid)
		{
			CardController cardToRemove = null;
			if (row != E_Row.NONE)
			{
				cardToRemove = BoardController.instance.GetRow(row).RemoveCardFromRow(uniqueid);
			}
			return cardToRemove;
		}

		/// <summary>
		/// This and the row wrappers that follow do nothing when the row is NONE, and otherwise
		/// pass the call to that row's CardsController.
		/// </summary>
		public static void AddCard(CardController card, E_Row row)
		{
			if (row != E_Row.NONE)
			{
				BoardController.instance.GetRow(row).AddCard(card);
			}
		}

		public static void AddCardIntoPosition(CardController card, int index, E_Row row)
		{
			if (row != E_Row.NONE)
			{
				BoardController.instance.GetRow(row).AddCardInPosition(card, index);
			}
		}

		public static void SortRowAnimated(E_Row row, Action onfinishedSort = null)
		{
			if (row != E_Row.NONE)
			{
				BoardController.instance.GetRow(row).SortRowAnimated(onfinishedSort);
			}
		}

		public static void ForceSortRowAnimated(E_Row row, Action onfinishedSort = null)
		{
			if (row != E_Row.NONE)
			{
				BoardController.instance.GetRow(row).ForceSortRowAnimated(onfinishedSort);
			}
		}

		public static void RemoveEmptyCard(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				BoardController.instance.GetRow(row).RemoveEmptyCard();
			}
		}

		public static void SortRowOnDrag(CardController card, E_Row row)
		{
			if (row != E_Row.NONE)
			{
				BoardController.instance.GetRow(row).SortRowAnimatedOnDrag(card);
			}
		}

		public static void InsertEmptyCardForDrag(E_Row rowForAddition)
		{
			if (rowForAddition != E_Row.NONE)
			{
				// The board's single shared fakeCard fills the gap where a dragged card would
				// land.
				BoardController.instance.GetRow(rowForAddition).AddEmptyCard(BoardController.instance.fakeCard);
			}
		}

		public static void SortRowFromPosition(E_Row row, int index)
		{
			if (row != E_Row.NONE)
			{
				BoardController.instance.GetRow(row).SortRowFromPosition(index);
			}
		}

		/// <summary>
		/// A NONE row reports that it does not need sorting.
		/// </summary>
		public static bool RowNeedsSorting(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				return BoardController.instance.GetRow(row).RowNeedsSorting();
			}
			return false;
		}

		/// <summary>
		/// Maps a field seen from who's side onto board rows. A LOCAL card keeps the row, and a
		/// RIVAL card swaps the two fields. Any other row, such as a hand, gives NONE. Example:
		/// (RIVAL, LOCAL_FIELD) gives RIVAL_FIELD.
		/// </summary>
		public static E_Row ConvertCurrentRowIntoDestinationRow(E_CardWho who, E_Row actualPlacement)
		{
			E_Row row = E_Row.NONE;
			if (actualPlacement == E_Row.LOCAL_FIELD)
			{
				if (who == E_CardWho.LOCAL)
				{
					row = E_Row.LOCAL_FIELD;
				}
				else
				{
					row = E_Row.RIVAL_FIELD;
				}
			}
			else if (actualPlacement == E_Row.RIVAL_FIELD)
			{
				if (who == E_CardWho.LOCAL)
				{
					row = E_Row.RIVAL_FIELD;
				}
				else
				{
					row = E_Row.LOCAL_FIELD;
				}
			}
			return row;
		}

		/// <summary>
		/// For each WITH attribute requirement, the list is rebuilt from the affected rows,
		/// dropping earlier narrowing. A card is removed when any of its active attributes fails
		/// the requirement. It returns true at the first requirement that leaves at least one card.
		/// </summary>
		private static bool CheckRequirementAttribute(SkillGameRequirements skillRequirements, E_CardWho who, ref List<CardController> possibleTargetCards, List<E_Row> _affectedRows)
		{
			for (int j = 0; j < skillRequirements.requirementsAttribute.Count; j++)
			{
				if (skillRequirements.requirementsAttribute[j].typeRequirement == E_RequirementsType.WITH)
				{
					possibleTargetCards = GetPossibleTargetsForSkill(_affectedRows, who);
					// Walks backwards so that RemoveAt does not shift the cards still to be
					// checked. A card with no active attributes never enters the inner loop, so it
					// stays.
					for (int t = possibleTargetCards.Count - 1; t > -1; t--)
					{
						for (int i = 0; i < possibleTargetCards[t].GetActiveAttributes().Count; i++)
						{
							if (!skillRequirements.requirementsAttribute[j].CheckRequirements(possibleTargetCards[t].GetActiveAttributes()[i]))
							{
								possibleTargetCards.RemoveAt(t);
								break;
							}
						}
					}
					if (possibleTargetCards.Count > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike the attribute pass, the list is rebuilt only when it is empty, so this pass
		/// narrows whatever the attribute pass left. A card stays only if every one of its subtypes
		/// passes.
		/// </summary>
		private static bool CheckRequirementSubtypeAttribute(SkillGameRequirements skillRequirements, E_CardWho who, ref List<CardController> possibleTargetCards, List<E_Row> _affectedRows)
		{
			for (int j = 0; j < skillRequirements.requirementsCardSubtypeAttribute.Count; j++)
			{
				if (skillRequirements.requirementsCardSubtypeAttribute[j].typeRequirement == E_RequirementsType.WITH)
				{
					if (possibleTargetCards.Count == 0)
					{
						possibleTargetCards = GetPossibleTargetsForSkill(_affectedRows, who);
					}
					for (int t = possibleTargetCards.Count - 1; t > -1; t--)
					{
						for (int i = 0; i < possibleTargetCards[t].GetCardSubTypes().Count; i++)
						{
							if (!skillRequirements.requirementsCardSubtypeAttribute[j].CheckRequirements(possibleTargetCards[t].GetCardSubTypes()[i]))
							{
								possibleTargetCards.RemoveAt(t);
								break;
							}
						}
					}
					if (possibleTargetCards.Count > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// USER_POWER and SCORE failures return false at once. A CARDS_POWER requirement returns
		/// true as soon as any card's HP passes, and later requirements are then not checked.
		/// </summary>
		private static bool CheckRequirementsBase(SkillGameRequirements skillRequirements, E_CardWho who, ref List<CardController> possibleTargetCards, List<E_Row> _affectedRows)
		{
			for (int j = 0; j < skillRequirements.requirements.Count; j++)
			{
				if (skillRequirements.requirements[j].typeRequirement == E_RequirementsType.USER_POWER)
				{
					// The score tested is the total of the card's owner, chosen by who.
					int ownerTotalScore = ((who == E_CardWho.LOCAL) ? LogicController.GetPlayerTotalScore() : LogicController.GetRivalTotalScore());
					if (!skillRequirements.requirements[j].CheckRequirements(ownerTotalScore))
					{
						return false;
					}
				}
				else if (skillRequirements.requirements[j].typeRequirement == E_RequirementsType.CARDS_POWER)
				{
					if (possibleTargetCards.Count == 0)
					{
						possibleTargetCards = GetPossibleTargetsForSkill(_affectedRows, who);
					}
					for (int t = possibleTargetCards.Count - 1; t > -1; t--)
					{
						if (!skillRequirements.requirements[j].CheckRequirements(possibleTargetCards[t].GetHP()))
						{
							possibleTargetCards.RemoveAt(t);
						}
					}
					if (possibleTargetCards.Count > 0)
					{
						return true;
					}
				}
				else if (skillRequirements.requirements[j].typeRequirement == E_RequirementsType.SCORE)
				{
					// Uses the absolute gap between the two totals, so the result is the same for
					// either side. Example: 40 against 55 tests 15.
					int myScore = LogicController.GetPlayerTotalScore();
					int rivalScore = LogicController.GetRivalTotalScore();
					int scoreDiff = myScore - rivalScore;
					if (!skillRequirements.requirements[j].CheckRequirements(Mathf.Abs(scoreDiff)))
					{
						return false;
					}
				}
			}
			// Reached only when no card requirement kept a card, so it is met only when there is none.
			return !skillRequirements.requirements.Exists(r => r.typeRequirement == E_RequirementsType.CARDS_POWER);
		}

		/// <summary>
		/// Each requirement group that is present must pass. &amp;= does not stop early, so later
		/// passes still run and still narrow the shared list after a failure. The order matters:
		/// the subtype and base passes reuse a list that is not empty.
		/// </summary>
		public static bool CheckRequirements(SkillGameRequirements skillRequirements, E_CardWho who, ref List<CardController> possibleTargetCards, List<E_Row> _affectedRows)
		{
			bool met = true;
			if (skillRequirements.HasRequirementsForAttribute())
			{
				met &= CheckRequirementAttribute(skillRequirements, who, ref possibleTargetCards, _affectedRows);
			}
			if (skillRequirements.HasRequirementsForSubTypeAttribute())
			{
				met &= CheckRequirementSubtypeAttribute(skillRequirements, who, ref possibleTargetCards, _affectedRows);
			}
			if (skillRequirements.HasRequirements())
			{
				met &= CheckRequirementsBase(skillRequirements, who, ref possibleTargetCards, _affectedRows);
			}
			return met;
		}

		public static bool CheckEvenOrOddRow(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				return BoardController.instance.GetRow(row).CheckRowIsEvenOrOdd();
			}
			return false;
		}

		public static bool CheckForLocalTurn()
		{
			return BoardController.instance.CheckLocalTurn();
		}

		public static bool CheckIfUserOrRivalPassed()
		{
			return BoardController.instance.CheckIfUserOrRivalPassed();
		}

		/// <summary>
		/// True only when the user or the rival has passed and the current turn matches the
		/// caller's side: the LOCAL turn with isLocalClient true, or the RIVAL turn with
		/// isLocalClient false.
		/// </summary>
		public static bool CheckIfCanPlayMoreCards(bool isLocalClient = false)
		{
			E_Turn currentTurm = BoardController.instance.GetCurrentTurnState();
			if (currentTurm == E_Turn.LOCAL && isLocalClient && CheckIfUserOrRivalPassed())
			{
				return true;
			}
			return currentTurm == E_Turn.RIVAL && !isLocalClient && CheckIfUserOrRivalPassed();
		}

		/// <summary>
		/// A NONE row gives -1 for both counts, and -1 &lt; -1 is false, so NONE never has room.
		/// </summary>
		public static bool CheckFreeSpaceInRow(E_Row row)
		{
			int numberOfCards = GetNumberOfCardsOnRow(row);
			int maxNumberOfCards = GetNumberOfMaxCardsOnRow(row);
			return numberOfCards < maxNumberOfCards;
		}

		/// <summary>
		/// Allows one card above the normal limit, so a row already at its maximum still has room.
		/// Example: a maximum of 5 with 5 cards gives true.
		/// </summary>
		public static bool CheckFreeSpaceInRowWithFakeCard(E_Row row)
		{
			int numberOfCards = GetNumberOfCardsOnRow(row);
			int maxNumberOfCards = GetNumberOfMaxCardsOnRow(row);
			return numberOfCards < maxNumberOfCards + 1;
		}

		public static bool CheckAttributeType(List<E_AttributeType> skillWithAttributes, E_AttributeType attribute)
		{
			for (int i = 0; i < skillWithAttributes.Count; i++)
			{
				if (skillWithAttributes[i] == attribute)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Strictly greater than zero, so a card at x 0 counts as not right of center.
		/// </summary>
		public static bool CheckIfCardPositionIsAtTheRightOfCenterPoint(CardController card)
		{
			bool isAtRight = false;
			if (card.GetCurrentLocalPosition().x > 0f)
			{
				isAtRight = true;
			}
			return isAtRight;
		}

		public static bool CheckAttack(CardController cardAttack, CardController cardAttacked)
		{
			return false;
		}

		public static bool CheckRandomAttack(CardController card)
		{
			PowerSkill skill = null;
			if (skill == null)
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// The bouts won by who. GetRivalWonBoutsByWho returns the bouts won by who's opponent.
		/// </summary>
		public static int GetLocalWonBoutsByWho(E_CardWho who = E_CardWho.LOCAL)
		{
			int score = 0;
			if (who == E_CardWho.LOCAL)
			{
				score = BoardController.instance.boardUI.scoresUI.GetLocalWonBouts();
			}
			else
			{
				score = BoardController.instance.boardUI.scoresUI.GetRivalWonBouts();
			}
			return score;
		}

		public static int GetRivalWonBoutsByWho(E_CardWho who = E_CardWho.LOCAL)
		{
			int score = 0;
			if (who == E_CardWho.LOCAL)
			{
				score = BoardController.instance.boardUI.scoresUI.GetRivalWonBouts();
			}
			else
			{
				score = BoardController.instance.boardUI.scoresUI.GetLocalWonBouts();
			}
			return score;
		}

		public static int GetPlayerTotalScore()
		{
			return BoardController.instance.boardUI.GetPlayerTotalScore();
		}

		public static int GetRivalTotalScore()
		{
			return BoardController.instance.boardUI.GetRivalTotalScore();
		}

		/// <summary>
		/// Enum.Parse is case-sensitive and also accepts numeric text. Null, empty or unknown names
		/// are caught and give NEUTRAL.
		/// </summary>
		public static E_CardFaction GetFactionFromString(string factionName)
		{
			E_CardFaction faction = E_CardFaction.NEUTRAL;
			try
			{
				faction = (E_CardFaction)Enum.Parse(typeof(E_CardFaction), factionName);
			}
			catch (Exception)
			{
				faction = E_CardFaction.NEUTRAL;
			}
			return faction;
		}

		/// <summary>
		/// Same parsing as GetFactionFromString. Anything that fails to parse gives NONE.
		/// </summary>
		public static E_Row GetRowFromString(string rowName)
		{
			E_Row row = E_Row.NONE;
			try
			{
				row = (E_Row)Enum.Parse(typeof(E_Row), rowName);
			}
			catch (Exception)
			{
				row = E_Row.NONE;
			}
			return row;
		}

		/// <summary>
		/// -1 for NONE, a value that callers cannot tell apart from a real score of -1.
		/// </summary>
		public static int GetRowScore(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				return BoardController.instance.GetRow(row).GetScoreForRow();
			}
			return -1;
		}

		/// <summary>
		/// who's field score minus the opposing field score. Example: LOCAL with 12 against 20
		/// gives -8.
		/// </summary>
		public static int GetPlayerScoreDiff(E_CardWho who)
		{
			int scoreDiff = 0;
			if (who == E_CardWho.LOCAL)
			{
				scoreDiff = LogicController.GetRowScore(E_Row.LOCAL_FIELD) - LogicController.GetRowScore(E_Row.RIVAL_FIELD);
			}
			else
			{
				scoreDiff = LogicController.GetRowScore(E_Row.RIVAL_FIELD) - LogicController.GetRowScore(E_Row.LOCAL_FIELD);
			}
			return scoreDiff;
		}

		public static int GetCurrentCardPositionID(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				return BoardController.instance.GetRow(row).GetCurrentCardPositionId();
			}
			return -1;
		}

		public static float GetOffsetForRow(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				return BoardController.instance.GetRow(row).GetOffsetForSorting();
			}
			return 0f;
		}

		/// <summary>
		/// Local field cards come first, then rival field cards, all in a new list that the caller
		/// may change.
		/// </summary>
		public static List<CardController> GetCardsListFromBothFields()
		{
			List<CardController> myAffectedCards = new List<CardController>();
			CardsController row = BoardController.instance.GetRow(E_Row.LOCAL_FIELD);
			myAffectedCards.AddRange(row.GetAllCards());
			row = BoardController.instance.GetRow(E_Row.RIVAL_FIELD);
			myAffectedCards.AddRange(row.GetAllCards());
			return myAffectedCards;
		}

		/// <summary>
		/// The field that belongs to who: LOCAL_FIELD for a LOCAL card, RIVAL_FIELD otherwise.
		/// </summary>
		public static List<CardController> GetCardsOnLocalField(E_CardWho who, bool isIA = true)
		{
			List<CardController> myAffectedCards = new List<CardController>();
			CardsController row;
			if (who == E_CardWho.LOCAL)
			{
				row = BoardController.instance.GetRow(E_Row.LOCAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			else
			{
				row = BoardController.instance.GetRow(E_Row.RIVAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			return myAffectedCards;
		}

		/// <summary>
		/// The field of who's opponent, the reverse of GetCardsOnLocalField.
		/// </summary>
		public static List<CardController> GetCardsOnRivalField(E_CardWho who, bool isIA = true)
		{
			List<CardController> myAffectedCards = new List<CardController>();
			CardsController row;
			if (who == E_CardWho.LOCAL)
			{
				LogGenerator.Log("--GetCardsOnRivalField for who local, so get cards from Rival_Field");
				row = BoardController.instance.GetRow(E_Row.RIVAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			else
			{
				LogGenerator.Log("--GetCardsOnRivalField for who rival, so get cards from Local_Field");
				row = BoardController.instance.GetRow(E_Row.LOCAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			return myAffectedCards;
		}

		/// <summary>
		/// who's own hand. GetCardsOnRivalHand below returns the opponent's hand.
		/// </summary>
		public static List<CardController> GetCardsOnLocalHand(E_CardWho who)
		{
			List<CardController> myAffectedCards = new List<CardController>();
			CardsController row;
			if (who == E_CardWho.LOCAL)
			{
				LogGenerator.Log("--GetCardsOnLocalHand for who local, so get cards from LOCAL_HAND");
				row = BoardController.instance.GetRow(E_Row.LOCAL_HAND);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			else
			{
				LogGenerator.Log("--GetCardsOnLocalHand for who rival, so get cards from RIVAL_HAND");
				row = BoardController.instance.GetRow(E_Row.RIVAL_HAND);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			return myAffectedCards;
		}

		public static List<CardController> GetCardsOnRivalHand(E_CardWho who)
		{
			List<CardController> myAffectedCards = new List<CardController>();
			CardsController row;
			if (who == E_CardWho.LOCAL)
			{
				LogGenerator.Log("--GetCardsOnRivalHand for who local, so get cards from RIVAL_HAND");
				row = BoardController.instance.GetRow(E_Row.RIVAL_HAND);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			else
			{
				LogGenerator.Log("--GetCardsOnRivalHand for who rival, so get cards from LOCAL_HAND");
				row = BoardController.instance.GetRow(E_Row.LOCAL_HAND);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			return myAffectedCards;
		}

		/// <summary>
		/// -1 for NONE, which SendCardPlayedVelneo and RepositionCardToRow never pass, as they use
		/// fixed or destination rows.
		/// </summary>
		public static int GetNumberOfCardsOnRow(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				return BoardController.instance.GetRow(row).Count();
			}
			return -1;
		}

		public static int GetNumberOfMaxCardsOnRow(E_Row row)
		{
			if (row != E_Row.NONE)
			{
				return BoardController.instance.GetRow(row).GetMaxNumberOfCards();
			}
			return -1;
		}

		/// <summary>
		/// Returns the row's current card position with y and z set to 0, or the zero vector when
		/// the row has no current card or is NONE.
		/// </summary>
		public static Vector3 GetPositionInRowForActiveCard(E_Row row)
		{
			int cardPosition = LogicController.GetCurrentCardPositionID(row);
			if (cardPosition != -1)
			{
				CardController cc = LogicController.GetCardFromRow(row, cardPosition);
				if (cc != null)
				{
					Vector3 pos = cc.GetInitialPosition();
					pos = new Vector3(pos.x, 0f, 0f);
					return pos;
				}
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Searches every board row for the unique id, then the local hero and the rival hero, and
		/// returns null when nothing matches.
		/// </summary>
		public static CardController GetCardFromBoardWithUniqueId(int uniqueid)
		{
			foreach (KeyValuePair<E_Row, CardsController> pair in BoardController.instance.GetAllRows())
			{
				if (pair.Value != null)
				{
					for (int j = 0; j < pair.Value.Count(); j++)
					{
						CardController cc = pair.Value.GetCard(uniqueid);
						if (cc != null)
						{
							return cc;
						}
					}
				}
			}
			if (BoardController.instance.GetHero(E_CardWho.LOCAL).uniqueId == uniqueid)
			{
				return BoardController.instance.GetHero(E_CardWho.LOCAL);
			}
			if (BoardController.instance.GetHero(E_CardWho.RIVAL).uniqueId == uniqueid)
			{
				return BoardController.instance.GetHero(E_CardWho.RIVAL);
			}
			return null;
		}

		public static CardController GetCardFromRow(E_Row row, int position)
		{
			CardController cc = null;
			if (row != E_Row.NONE)
			{
				CardsController rowToSearch = BoardController.instance.GetRow(row);
				cc = rowToSearch.GetCardFromPosition(position);
			}
			return cc;
		}

		public static List<CardController> GetCardsFromRow(E_Row row)
		{
			List<CardController> cc = new List<CardController>();
			if (row != E_Row.NONE)
			{
				CardsController rowToSearch = BoardController.instance.GetRow(row);
				cc = rowToSearch.GetAllCards();
			}
			return cc;
		}

		/// <summary>
		/// Neighbours are the cards at position id -1 and +1 in the same row. Missing positions
		/// give null and are removed, so a card at a row's end yields fewer cards, and a card in
		/// NONE yields an empty list.
		/// </summary>
		public static List<CardController> GetCardsOnSide(E_Side side, CardController card)
		{
			List<CardController> sideCards = new List<CardController>();
			if (card.GetRow() != E_Row.NONE)
			{
				switch (side)
				{
				case E_Side.LEFT:
					sideCards.Add(LogicController.GetCardFromRow(card.GetRow(), card.GetPositionID() - 1));
					break;
				case E_Side.RIGHT:
					sideCards.Add(LogicController.GetCardFromRow(card.GetRow(), card.GetPositionID() + 1));
					break;
				case E_Side.BOTH:
					sideCards.Add(LogicController.GetCardFromRow(card.GetRow(), card.GetPositionID() - 1));
					sideCards.Add(LogicController.GetCardFromRow(card.GetRow(), card.GetPositionID() + 1));
					break;
				}
			}
			sideCards.RemoveAll((CardController item) => item == null);
			return sideCards;
		}

		/// <summary>
		/// Both fields together give cards from both. Otherwise RIVAL_FIELD or LOCAL_FIELD is read
		/// relative to cardWho. A list naming neither field gives an empty list.
		/// </summary>
		public static List<CardController> GetPossibleTargetsForSkill(List<E_Row> affectedRows, E_CardWho cardWho)
		{
			List<CardController> tempTargets = new List<CardController>();
			if (affectedRows.Contains(E_Row.RIVAL_FIELD) && affectedRows.Contains(E_Row.LOCAL_FIELD))
			{
				tempTargets = LogicController.GetCardsListFromBothFields();
			}
			else if (affectedRows.Contains(E_Row.RIVAL_FIELD))
			{
				tempTargets = LogicController.GetCardsOnRivalField(cardWho);
			}
			else if (affectedRows.Contains(E_Row.LOCAL_FIELD))
			{
				tempTargets = LogicController.GetCardsOnLocalField(cardWho);
			}
			return tempTargets;
		}

		public static List<CardData> GetPossibleTargetsDataForSkill(List<E_Row> affectedRows, E_CardWho cardWho)
		{
			List<CardData> tempTargets = new List<CardData>();
			if (affectedRows.Contains(E_Row.RIVAL_FIELD) && affectedRows.Contains(E_Row.LOCAL_FIELD))
			{
				tempTargets = LogicController.GetCardsDataListFromBothFields();
			}
			else if (affectedRows.Contains(E_Row.RIVAL_FIELD))
			{
				tempTargets = LogicController.GetCardsDataOnRivalField(cardWho);
			}
			else if (affectedRows.Contains(E_Row.LOCAL_FIELD))
			{
				tempTargets = LogicController.GetCardsDataOnLocalField(cardWho);
			}
			return tempTargets;
		}

		public static List<CardData> GetCardsDataListFromBothFields()
		{
			List<CardController> myAffectedCards = new List<CardController>();
			List<CardData> myAffectedCardsData = new List<CardData>();
			CardsController row = BoardController.instance.GetRow(E_Row.LOCAL_FIELD);
			myAffectedCards.AddRange(row.GetAllCards());
			row = BoardController.instance.GetRow(E_Row.RIVAL_FIELD);
			myAffectedCards.AddRange(row.GetAllCards());
			return myAffectedCardsData;
		}

		public static List<CardData> GetCardsDataOnLocalField(E_CardWho who)
		{
			List<CardController> myAffectedCards = new List<CardController>();
			CardsController row;
			List<CardData> myAffectedCardsData = new List<CardData>();
			if (who == E_CardWho.LOCAL)
			{
				row = BoardController.instance.GetRow(E_Row.LOCAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			else
			{
				row = BoardController.instance.GetRow(E_Row.RIVAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			return myAffectedCardsData;
		}

		public static List<CardData> GetCardsDataOnRivalField(E_CardWho who)
		{
			List<CardController> myAffectedCards = new List<CardController>();
			CardsController row;
			List<CardData> myAffectedCardsData = new List<CardData>();
			if (who == E_CardWho.LOCAL)
			{
				row = BoardController.instance.GetRow(E_Row.RIVAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			else
			{
				row = BoardController.instance.GetRow(E_Row.LOCAL_FIELD);
				myAffectedCards.AddRange(row.GetAllCards());
			}
			return myAffectedCardsData;
		}

		/// <summary>
		/// Passes the instruction and the islocal flag to the board's game client for processing.
		/// </summary>
		public static void SendInstruction(bool islocal, Instruction instruction)
		{
			BoardController.instance.GetGameClient().InstructionToProcess(instruction, islocal);
		}
	}
}
