/*
 * On start, loads the TutorialForced text asset from Resources and parses it as forced-board JSON.
 * It then logs the client faction, both decks' card counts, the first local field's name and the
 * first field card counts of both sides.
 */
using UnityEngine;

public class test_load_cards : MonoBehaviour {

	// Use this for initialization
	void Start () {

        TextAsset txt = (TextAsset) Resources.Load("TutorialForced", typeof(TextAsset));


        ForcedBoardData.CardsForcedFromJson data = JsonUtility.FromJson<ForcedBoardData.CardsForcedFromJson>(txt.text);

        Debug.Log(data.FactionClient);

        Debug.Log(data.CardsLocal.Deck.Cards.Count);
        Debug.Log(data.CardsRival.Deck.Cards.Count);

        Debug.Log(data.CardsLocal.Fields[0].Name);

        Debug.Log(data.CardsLocal.Fields[0].Cards.Count);
        Debug.Log(data.CardsRival.Fields[0].Cards.Count);
	}

}
