/*
 * A deck made of an id, a name, a faction, one hero card kept apart, and a list of the remaining
 * cards. Cards enter through AddCard or PopulateDeck, and both send HERO cards to the hero slot.
 * The draw methods return clones and remove the originals from the list. GetCard and GetCards hand
 * back the stored objects themselves, so changes made through them alter the deck.
 */
using System.Collections.Generic;
using UnityEngine;

namespace obsaren.game
{
    [System.Serializable]
    public class DeckData 
    {
        [SerializeField]
        private int _id;
        [SerializeField]
        private string _name;
        [SerializeField]
        private E_CardFaction _faction;
        [SerializeField]
        private CardData _hero;
        
        [SerializeField]
        private List<CardData> _cards = new List<CardData>();

        public DeckData(){}
        public int id{get{return _id;}}
        public string name{get{return _name;}}
        public E_CardFaction faction{get{return _faction;}}
        public CardData hero{get{return _hero;}}
        public void Init(string name, int id, E_CardFaction faction)
        {
            _name = name;
            _id = id;
            _faction = faction;
        }

        /// <summary>
        /// After this call the list is null, so any later call that reads _cards throws. Call it
        /// only when the deck is finished.
        /// </summary>
        public void Destroy()
        {
            _cards.Clear();
            _cards = null;
        }
        /// <summary>
        /// Matches on uniqueId, scanning from the end, so it removes only the last card with that
        /// id. An unknown id changes nothing.
        /// </summary>
        public void DeleteCard(int id)
        {
            for(int i = _cards.Count-1; i>-1; i--)
            {
                if(_cards[i].uniqueId == id)
                {
                    _cards.RemoveAt(i);
                    break;
                }
            }
        }

        public int Count()
        {
            return _cards.Count;
        }

        public List<CardData> GetCards()
        {
            return _cards;
        }

        /// <summary>
        /// Out-of-range indexes, including negatives, return null and leave the list as is.
        /// </summary>
        public CardData GetAndDeleteCardAt(int index)
        {
            CardData card = null;
            if(index > -1 && index < _cards.Count)
            {
                    card = _cards[index].Clone();
                    _cards.RemoveAt(index);                
            }
            return card;
        }

        /// <summary>
        /// Matches on card id rather than uniqueId, and removes only the first match.
        /// </summary>
        public CardData GetAndDeleteCard(string id)
        {
            CardData card = null;
            for(int i = 0; i < _cards.Count; i++)
            {
                if(_cards[i].id == id)
                {
                    card = _cards[i].Clone();
                    _cards.RemoveAt(i);
                    break;
                }
            }
            return card;
        }

        public CardData GetCard(string id)
        {
            CardData card = null;
            for(int i = 0; i < _cards.Count; i++)
            {
                if(_cards[i].id == id)
                {
                    card = _cards[i];
                    break;
                }
            }
            return card;
        }

        public bool CheckIfCardExist(string id)
        {
            for(int i = 0; i < _cards.Count; i++)
            {
                if(_cards[i].id == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects every UNIT card, or only those whose subtypes contain subType when one is
        /// given, then picks one at random and returns a clone. The removal loop deletes the first
        /// card with the same id. When the deck holds duplicates, that may be a different copy from
        /// the one picked. Returns null when no card qualifies.
        /// </summary>
        public CardData GetNextUnitCard(E_CardSubType subType = E_CardSubType.NONE)
        {
            CardData card = null;

            List<CardData> cardChoices = new List<CardData>();

            for(int i=0; i < _cards.Count; i++)
            {
                if(_cards[i].cardType == E_CardType.UNIT)
                {

                    if(subType == E_CardSubType.NONE)
                    {
                        cardChoices.Add(_cards[i]);
                    }
                    else if(_cards[i].subTypes.Contains(subType))
                    {
                        cardChoices.Add(_cards[i]);
                    }
                }
            }

            if(cardChoices.Count>0)
            {
                // Random.Range with int arguments excludes the upper bound, so with 3 choices the
                // index is 0, 1 or 2.
                card = cardChoices[Random.Range(0,cardChoices.Count)].Clone();
                for(int i=0; i < _cards.Count; i++)
                {
                    if(_cards[i].id == card.id)
                    {
                        _cards.RemoveAt(i);
                        break;
                    }
                }
            }
            return card;
        }

        /// <summary>
        /// Draws from the end of the list, and returns null on an empty deck.
        /// </summary>
        public CardData GetNextCard()
        {
            CardData card = null;
            if(_cards.Count > 0)
            {
                card = _cards[_cards.Count-1].Clone();
                _cards.RemoveAt(_cards.Count-1);
            }
            return card;
        }

        /// <summary>
        /// A second HERO card replaces the first. Unlike PopulateDeck, this method stores the card
        /// without cloning it.
        /// </summary>
        public void AddCard(CardData card)
        {
            if(card.cardType == E_CardType.HERO)
            {
                _hero = card;
            }
            else
            {
                _cards.Add(card);
            }
        }

        public void PopulateDeck(List<CardData> cards)
        {
            for(int i=0; i<cards.Count;i++)
            {
                CardData card = cards[i].Clone();
                if(card.cardType == E_CardType.HERO)
                {
                    _hero = card;
                }
                else
                {
                    _cards.Add(card);
                }
            }
        }
    }
}
