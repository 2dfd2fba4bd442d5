/*
 * Prebuilds a fixed number of card objects and lends them out by active state. InitPool creates
 * them inactive under the given parent, GetCard activates and returns the first inactive one, and
 * Destroy tears them all down. A card returns to the pool once its GameObject is deactivated
 * elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CardsUIPool
{

    [SerializeField] GameObject cardPrefab;
    [SerializeField] int totalCardsGoInPool = 40;
    [HideInInspector] public List<CardController> cardsUIPool = new List<CardController>();


    public void InitPool(Transform tr)
    {
        for (int i = 0; i < totalCardsGoInPool; i++)
        {
            var card                    = GameObject.Instantiate(cardPrefab);
            CardController carduicomp   = card.GetComponent<CardController>();
            card.transform.position = new Vector3(10000, 10000, 0);
            card.name                   = "Card" + i;

            card.transform.parent       = tr;
            cardsUIPool.Add(carduicomp);
            card.SetActive(false);
        }
    }

    public void Destroy()
    {
        // Walks backward over the configured count and skips entries that are already null.
        for (int i = totalCardsGoInPool - 1; i > -1; i--)
        {
            if (cardsUIPool[i] != null)
            {
                cardsUIPool[i].Destroy();
                GameObject.Destroy(cardsUIPool[i].gameObject);
            }
        }
    }

    public CardController GetCard()
    {
        CardController card = null;
        for (int i = 0; i < totalCardsGoInPool; i++)
        {
            if (!cardsUIPool[i].gameObject.activeInHierarchy)
            {
                card = cardsUIPool[i];
                card.gameObject.SetActive(true);
                break;
            }
        }

        // Null when every pooled card is active, because GetCard never creates new cards.
        return card;
    }

}
