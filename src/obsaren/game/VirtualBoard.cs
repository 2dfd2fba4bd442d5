/*
 * Builds a standalone copy of a match board for simulation: card rows keyed by E_Row, both
 * cemeteries, both decks and both heroes. Both constructors rebuild each row card and each hero as
 * a new GameObject carrying CardController and CardUI, initialised from its source through
 * InitSimulationCard. They copy cemetery and deck entries as new CardData objects. The second
 * constructor copies another VirtualBoard, so a simulated state can itself be branched.
 * Side-relative queries treat E_CardWho.LOCAL as the local rows and any other value as the rival
 * rows. ClearBoard destroys what the constructors created.
 */
using System.Collections.Generic;
using obsaren.game.AI;
using UnityEngine;
using welvalin.util;
namespace obsaren.game
{
	[System.Serializable]
	public class VirtualBoard
	{
		/// <summary>
		/// Holds only the keys present in the source board; methods that use the indexer throw
		/// KeyNotFoundException for any other key.
		/// </summary>
		public Dictionary<E_Row, CardsController> rows = new Dictionary<E_Row, CardsController>();
		/// <summary>
		/// Cemeteries and decks store plain CardData, not controllers, so they have no GameObjects.
		/// </summary>
		public List<CardData> rivalCementery = new List<CardData>();
		public List<CardData> localCementery = new List<CardData>();
		public DeckData rivalDeck = new DeckData();
		public DeckData localDeck = new DeckData();
		public CardController localHero;
		public CardController rivalHero;

		/// <summary> CONSTRUCTOR </summary>
		public VirtualBoard(Dictionary<E_Row, CardsController> boardRows, List<CardData> _rivalCementery, List<CardData> _localCementery,
							 DeckData _rivalDeck, DeckData _localDeck, CardController _rivalHero, CardController _localHero)
		{
			//copy rows
			foreach (KeyValuePair<E_Row, CardsController> kp in boardRows)
			{
				// Each copied row gets its own GameObject, named after its key, and its row type
				// is set before any card is added.
				GameObject go = new GameObject("VirtualRow_" + kp.Key.ToString());
				CardsController _newController = go.AddComponent<CardsController>();
				_newController.SetRowType(kp.Key);
				var cardsToClone = kp.Value.GetAllCards();

				for (int i = 0; i < cardsToClone.Count; i++)
				{
					// The index loop copies cards in their source order, so row positions carry
					// over to the copy.
					CardController clone = new GameObject(cardsToClone[i].name).AddComponent<CardController>();

					clone.gameObject.AddComponent<CardUI>();

					clone.InitSimulationCard(cardsToClone[i]);
					
					_newController.AddCard(clone);
				}

				rows.Add(kp.Key, _newController);
			}

			//copy cementeries
			foreach (var c in _rivalCementery)
			{
				// Cemetery entries are copied through Clone, while deck entries below use the
				// CardData copy constructor.
				rivalCementery.Add(c.Clone());
			}

			foreach (var c in _localCementery)
			{
				localCementery.Add(c.Clone());
			}

			foreach (var c in _rivalDeck.GetCards())
			{
				CardData newData = new CardData(c);
				rivalDeck.AddCard(newData);
			}

			foreach (var c in _localDeck.GetCards())
			{
				CardData newData = new CardData(c);
				localDeck.AddCard(newData);
			}
			// Heroes are not part of any row, so they are copied separately; GetHero and GetCardUI
			// read these fields.
			localHero = new GameObject(_localHero.name).AddComponent<CardController>();
			localHero.gameObject.AddComponent<CardUI>();
			localHero.InitSimulationCard(_localHero);
			
			rivalHero = new GameObject(_rivalHero.name).AddComponent<CardController>();
			rivalHero.gameObject.AddComponent<CardUI>();
			rivalHero.InitSimulationCard(_rivalHero);
		}
		
		/// <summary> CONSTRUCTOR </summary>
		public VirtualBoard(VirtualBoard source)
		{
			//copy rows
			foreach (KeyValuePair<E_Row, CardsController> kp in source.rows)
			{
				// Same row copying as the other constructor, reading from the source board's rows.
				GameObject go = new GameObject("VirtualRow_" + kp.Key.ToString());
				CardsController _newController = go.AddComponent<CardsController>();
				_newController.SetRowType(kp.Key);
				var cardsToClone = kp.Value.GetAllCards();

				for (int i = 0; i < cardsToClone.Count; i++)
				{
					CardController clone = new GameObject(cardsToClone[i].name).AddComponent<CardController>();

					clone.gameObject.AddComponent<CardUI>();

					clone.InitSimulationCard(cardsToClone[i]);
					
					_newController.AddCard(clone);
				}

				rows.Add(kp.Key, _newController);
			}

			//copy cementeries
			foreach (var c in source.rivalCementery)
			{
				CardController cc = new GameObject(c.id).AddComponent<CardController>();
				cc.gameObject.AddComponent<CardUI>();
				cc.InitSimulationCard(IdGenerator.GetNewId(), c.positionId, c.who, c.placementRow, c);
				MonoBehaviour.Destroy(cc.gameObject);
				rivalCementery.Add(c.Clone());
			}

			foreach (var c in source.localCementery)
			{
				CardController cc = new GameObject(c.id).AddComponent<CardController>();
				cc.gameObject.AddComponent<CardUI>();
				cc.InitSimulationCard(IdGenerator.GetNewId(),c.positionId, c.who, c.placementRow, c);
				MonoBehaviour.Destroy(cc.gameObject);
				localCementery.Add(c.Clone());
			}

			// Deck cards are copied one by one through the CardData copy constructor.
			foreach (var c in source.rivalDeck.GetCards())
			{
				CardData newData = new CardData(c);
				rivalDeck.AddCard(newData);
			}

			foreach (var c in source.localDeck.GetCards())
			{
				CardData newData = new CardData(c);
				localDeck.AddCard(newData);
			}
			localHero = new GameObject(source.localHero.name).AddComponent<CardController>();
			localHero.gameObject.AddComponent<CardUI>();
			localHero.InitSimulationCard(source.localHero);
			
			rivalHero = new GameObject(source.rivalHero.name).AddComponent<CardController>();
			rivalHero.gameObject.AddComponent<CardUI>();
			rivalHero.InitSimulationCard(source.rivalHero);
		}

		/// <summary>
		/// Unity's Destroy takes effect at the end of the current frame, so destroyed objects can
		/// still be seen in that frame. Afterwards rows is empty, so the indexer-based getters
		/// throw until the board is rebuilt.
		/// </summary>
		public void ClearBoard()
		{
			foreach (KeyValuePair<E_Row, CardsController> kp in rows)
			{
				List<CardController> list = kp.Value.GetAllCards();
				for (int i = 0; i < list.Count; i++)
				{
					MonoBehaviour.Destroy(list[i].gameObject);
				}
				list.Clear();
				kp.Value.GetAllCards().Clear();
				MonoBehaviour.Destroy(kp.Value.gameObject);
			}
			rows.Clear();

			// Each cemetery entry has its Destroy called before the lists are emptied.
			foreach (var data in rivalCementery) data.Destroy();
			foreach (var data in localCementery) data.Destroy();
			rivalCementery.Clear();
			localCementery.Clear();

			rivalDeck.GetCards().Clear();
			localDeck.GetCards().Clear();

			MonoBehaviour.Destroy(localHero.gameObject);
			MonoBehaviour.Destroy(rivalHero.gameObject);
		}

		/// <summary>
		/// Returns null when data is null; otherwise the card takes a new id from
		/// IdGenerator.GetNewId.
		/// </summary>
		public CardController CreateNewCard(CardData data, int indexPosition, E_CardWho who, E_Row to)
		{
			CardController cc = null;
			if(data != null)
			{
				cc = new GameObject("SpawnedCard_" + data.id).AddComponent<CardController>();
				cc.gameObject.AddComponent<CardUI>();
				cc.InitSimulationCard(IdGenerator.GetNewId(),indexPosition, who, to, data);
			}
			return cc;
		}

		/// <summary> Create new card with fake health and attributes </summary>
		public CardController CreateNewCard(CardData data, int indexPosition, E_CardWho who, E_Row to,int health, List<E_AttributeType> attributes)
		{
			// Health and attributes come from the arguments and go to InitSimulationCardClone
			// rather than being read from data; null data still yields null.
			CardController cc = null;
			if(data != null)
			{
				cc = new GameObject("SpawnedCard_" + data.id).AddComponent<CardController>();
				cc.gameObject.AddComponent<CardUI>();
                cc.InitSimulationCardClone(IdGenerator.GetNewId(),indexPosition, who, to, health,attributes, data);
			}
			return cc;
		}

		/// <summary> For simulation </summary>
		public CardController GetCardUI(int uniqueID)
		{
			// Rows are searched in dictionary order; once a match is found the null check stops
			// later rows from overwriting it.
			CardController cardController = null;
			foreach (var r in rows)
			{
				if (cardController == null)
				{
					cardController = r.Value.GetCard(uniqueID);
				}
			}
			if (cardController == null)
			{
				// Heroes are checked only if no row holds the id; if both heroes carried the same
				// id, the rival hero would win because it is checked last.
				if (localHero.uniqueId == uniqueID) cardController = localHero;
				if (rivalHero.uniqueId == uniqueID) cardController = rivalHero;
			}
			return cardController;
		}

		public CardController GetHero(E_CardWho owner)
		{
			// Any owner other than LOCAL gets the rival hero.
			return (owner == E_CardWho.LOCAL) ? localHero : rivalHero;
		}

		public List<CardController> GetCardsListFromBothFields()
		{
            // The list holds local field cards first, then rival field cards.
            List<CardController> pcl = new List<CardController>();
			CardsController rl = rows[E_Row.LOCAL_FIELD];
			pcl.AddRange(rl.GetAllCards());
			rl = rows[E_Row.RIVAL_FIELD];
			pcl.AddRange(rl.GetAllCards());
			return pcl;
		}
		
		public List<CardController> GetCardsOnLocalField(E_CardWho who)
		{
            // Returns the field belonging to who: LOCAL gets LOCAL_FIELD, any other value gets
            // RIVAL_FIELD.
            List<CardController> pcl = new List<CardController>();
			CardsController rl;
			if (who == E_CardWho.LOCAL)
			{
				rl = rows[E_Row.LOCAL_FIELD];
				pcl.AddRange(rl.GetAllCards());
			}
			else
			{
				rl = rows[E_Row.RIVAL_FIELD];
				pcl.AddRange(rl.GetAllCards());
			}
			return pcl;
		}

		public List<CardController> GetCardsOnRivalField(E_CardWho who)
		{
            // Returns the field facing who: for who = RIVAL this is LOCAL_FIELD.
            List<CardController> pcl = new List<CardController>();
			CardsController rl;
			if (who == E_CardWho.LOCAL)
			{
				rl = rows[E_Row.RIVAL_FIELD];
				pcl.AddRange(rl.GetAllCards());
			}
			else
			{
				rl = rows[E_Row.LOCAL_FIELD];
				pcl.AddRange(rl.GetAllCards());
			}
			return pcl;
		}

		public List<CardController> GetCardsOnLocalHand(E_CardWho who)
		{
            // Returns the hand belonging to who, with the same LOCAL versus other mapping as the
            // field getters.
            List<CardController> pcl = new List<CardController>();
			CardsController rl;
			if (who == E_CardWho.LOCAL)
			{
				rl = rows[E_Row.LOCAL_HAND];
				pcl.AddRange(rl.GetAllCards());
			}
			else
			{
				rl = rows[E_Row.RIVAL_HAND];
				pcl.AddRange(rl.GetAllCards());
			}
			return pcl;
		}

		public List<CardController> GetCardsOnRivalHand(E_CardWho who)
		{
            // Returns the hand facing who.
            List<CardController> pcl = new List<CardController>();
			CardsController rl;
			if (who == E_CardWho.LOCAL)
			{
				rl = rows[E_Row.RIVAL_HAND];
				pcl.AddRange(rl.GetAllCards());
			}
			else
			{
				rl = rows[E_Row.LOCAL_HAND];
				pcl.AddRange(rl.GetAllCards());
			}
			return pcl;
		}

		public void AddCardInPosition(E_Row destination, CardController card, int index)
		{
			// An unknown destination row is ignored without error.
			if (rows.ContainsKey(destination))
			{
				rows[destination].AddCardInPosition(card, index);
			}
		}

		public bool CheckFreeSpaceInRow(E_Row row)
		{
			// For NONE, HERO or a missing row the count is -1, which is below any positive limit,
			// so the result is true.
			int numberOfCards = GetNumberOfCardsOnRow(row);
			int maxCards = Singleton<AppLauncher>.instance.MaxNumberOfCardsOnField;
			// Hands use the hand limit and every other row uses the field limit; with 5 cards and
			// a limit of 6 the result is true, with 6 cards it is false.
			if (row == E_Row.LOCAL_HAND || row == E_Row.RIVAL_HAND) maxCards = Singleton<AppLauncher>.instance.MaxNumberOfCardsOnHand;
			return numberOfCards < maxCards;
		}

		public int GetNumberOfCardsOnRow(E_Row row)
		{
			// TryGetValue avoids an exception; -1 marks NONE, HERO or a row not on this board.
			if (row != E_Row.NONE && row != E_Row.HERO)
			{
				CardsController rightRow = null;
				rows.TryGetValue(row, out rightRow);
				if (rightRow != null) return rightRow.Count();
			}
			return -1;
		}

		public CardController GetCardFromRow(E_Row row, int position)
		{
			// Throws for a row not on this board; out-of-range positions are handled by
			// GetCardFromPosition.
			CardsController cc = rows[row];
			CardController card = cc.GetCardFromPosition(position);
			return card;
		}

		public List<CardController> GetCardsOnSide(E_Side side, CardController card)
		{
			var listOfCards = new List<CardController>();
			// Cards in NONE or HERO have no neighbours, so the list stays empty.
			if (card.GetRow() != E_Row.NONE && card.GetRow() != E_Row.HERO)
			{
				switch (side)
				{
					case E_Side.LEFT:
						// For a card at position 3, LEFT looks at position 2 and RIGHT at position
						// 4.
						listOfCards.Add(GetCardFromRow(card.GetRow(), card.GetPositionID() - 1));
						break;
					case E_Side.RIGHT:
						listOfCards.Add(GetCardFromRow(card.GetRow(), card.GetPositionID() + 1));
						break;
					case E_Side.BOTH:
						listOfCards.Add(GetCardFromRow(card.GetRow(), card.GetPositionID() - 1));
						listOfCards.Add(GetCardFromRow(card.GetRow(), card.GetPositionID() + 1));
						break;
                    default:
                        break;
				}
			}

			// Neighbour lookups that return null, such as past either end of a row, are dropped.
			listOfCards.RemoveAll(item => item == null);
			return listOfCards;
		}

		/// <summary>
		/// With no id, any UNIT card qualifies, filtered by subType unless it is NONE; with an id,
		/// any card whose id matches qualifies, whatever its type.
		/// </summary>
		public CardData GetCardFromCementery(E_CardWho who, string id = null, E_CardSubType subType = E_CardSubType.NONE)
		{
			CardData cd = null;
			
			List<CardData> cementery = GetCementery(who);
			List<CardData> toPosibilities = new List<CardData>();
			for (int i = 0; i < cementery.Count; i++)
			{
				if (string.IsNullOrEmpty(id))
				{
					if (cementery[i].cardType == E_CardType.UNIT)
					{
						if (subType == E_CardSubType.NONE)
						{
							toPosibilities.Add(cementery[i]);
						}
						else if (cementery[i].subTypes.Contains(subType))
						{
							toPosibilities.Add(cementery[i]);
						}
					}
				}
				else if (cementery[i].id == id)
				{
					toPosibilities.Add(cementery[i]);
				}
			}

			if (toPosibilities.Count > 0)
			{
				// Unity's int Random.Range excludes its upper bound, so with 3 candidates the
				// index is 0 to 2; the caller gets a clone, not the stored entry.
				cd = toPosibilities[Random.Range(0, toPosibilities.Count)].Clone();

				// Removes the first entry with the chosen id, which may be a different instance
				// from the one picked when several share that id.
				for (int i = 0; i < cementery.Count; i++)
				{
					if (cementery[i].id == cd.id)
					{
						cementery.RemoveAt(i);
						break;
					}
				}
			}

			// Null when nothing qualified; the cemetery is then left unchanged.
			return cd;
		}

		public List<CardData> GetCementery(E_CardWho who)
		{
			// Any value other than LOCAL selects the rival cemetery.
			return (who == E_CardWho.LOCAL) ? localCementery : rivalCementery;
		}

		public DeckData GetDeck(E_CardWho who)
		{
			// Any value other than LOCAL selects the rival deck.
			return (who == E_CardWho.LOCAL) ? localDeck : rivalDeck;
		}

		public int GetRowScore(E_Row row)
		{
			if (row != E_Row.NONE && row != E_Row.HERO)
			{
				// Throws for a row not on this board; -1 marks NONE and HERO.
				return rows[row].GetScoreForRow();
			}
			return -1;
		}

		public int GetPlayerScoreDiff(E_CardWho who)
		{
			int scoreDiff = 0;
			if (who == E_CardWho.LOCAL)
			{
				// With a local score of 12 and a rival score of 9, LOCAL gets 3 and any other
				// value gets -3.
				scoreDiff = GetRowScore(E_Row.LOCAL_FIELD) - GetRowScore(E_Row.RIVAL_FIELD);
			}
			else
			{
				scoreDiff = GetRowScore(E_Row.RIVAL_FIELD) - GetRowScore(E_Row.LOCAL_FIELD);
			}

			return scoreDiff;
		}
	}
}
