/*
 * Keeps a serializable list of DeckData. decks exposes a read-only wrapper over the live list, so
 * later changes show through it.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace obsaren.game
{
    [System.Serializable]
    public class DeckLibrary
    {
        [SerializeField] List<DeckData> _decks;

        public ReadOnlyCollection<DeckData> decks { get { return _decks.AsReadOnly(); } }

        public DeckLibrary()
        {
            _decks = new List<DeckData>();
        }

        public void AddNewDeck(DeckData deck)
        {
            _decks.Add(deck);
        }

        public void RemoveDeck(int id)
        {
            // Scans from the end and stops at the first match, so with duplicate ids only the last
            // goes; an unknown id does nothing.
            for (int i = _decks.Count - 1; i > -1; i--)
            {
                if (_decks[i].id == id)
                {
                    _decks[i].Destroy();
                    _decks.RemoveAt(i);
                    break;
                }
            }
        }
    }




}
