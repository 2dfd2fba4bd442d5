using System;
using System.Collections.Generic;
using System.Linq;
using obsaren.game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The gameplay scene's own objects beyond the screens the host gives every scene: the board with
    /// a row per hand and field (its odd and even pivots holding the grid positions), the pool's card
    /// prefab (renderers, power counter, dissolve on its root) and the drag placeholder card, the match
    /// client, the rows' FX anchors, the score counters, and the tutorial's objects.
    /// The camera's screen and world are one plane (the engine stand-in's camera): the rows lie apart
    /// on it, each card's collider on the cards' layer (8), the field collider (layer 10) over the
    /// player's hand, where a dropped card goes back.
    /// </summary>
    public static class BoardScene
    {
        const int CardsLayer = 8, FieldColliderLayer = 10, IgnoreRaycastLayer = 2;

        static readonly Dictionary<E_Row, string> RowNames = new Dictionary<E_Row, string>
        {
            { E_Row.LOCAL_HAND, "LocalHand" }, { E_Row.LOCAL_FIELD, "LocalField" }, { E_Row.RIVAL_FIELD, "RivalField" }, { E_Row.RIVAL_HAND, "RivalHand" },
        };

        public static void Build()
        {
            GameObject board = new GameObject("BoardController");
            board.SetActive(false);
            BoardController controller = board.AddComponent<BoardController>();
            controller.rowsBoard = RowNames.Keys.Select(row => new BoardController.CardsControllerRow { rowType = row, controller = Row(board.transform, row) }).ToArray();
            controller._boardUI = Object.FindObjectOfType<BoardUI>();
            SceneRef(controller, "gameClient", board.AddComponent<ClientGame>());
            GameHost.GetField<Transform>(controller, "HeroLocalSpawnPoint").position = new Vector3(-2f, RowY(E_Row.LOCAL_HAND), 0f);
            GameHost.GetField<Transform>(controller, "HeroRivalSpawnPoint").position = new Vector3(-2f, RowY(E_Row.RIVAL_HAND), 0f);
            BoxCollider field = new GameObject("FieldCollider") { layer = FieldColliderLayer }.AddComponent<BoxCollider>();
            field.transform.SetParent(board.transform, false);
            field.center = new Vector3(0f, RowY(E_Row.LOCAL_HAND), 1f);
            field.size = new Vector3(20f, 3f, 0.1f);

            GameObject prefab = Card("CardPrefab");
            prefab.AddComponent<CardDragController>();
            prefab.SetActive(false);
            GameHost.SetField(GameHost.GetField<CardsUIPool>(controller, "cardsUIPool"), "cardPrefab", prefab);
            controller.fakeCard = Card("FakeCard").GetComponent<CardController>();
            controller.fakeCard.transform.SetParent(board.transform, false);
            controller.fakeCard.gameObject.layer = 0;
            ScoresUI scores = controller._boardUI.scoresUI;
            Text player = GameHost.GetField<Text>(scores, "scorePlayerTXT"), rival = GameHost.GetField<Text>(scores, "scoreRivalTXT");
            foreach (Text[] pair in new[] { new[] { player, rival }, new[] { rival, player } })
            {
                pair[0].text = "0";
                NumsAnimator scoreCounter = pair[0].gameObject.AddComponent<NumsAnimator>();
                GameHost.SetField(scoreCounter, "localScore", pair[0]);
                GameHost.SetField(scoreCounter, "rivalScore", pair[1]);
            }
            foreach (string fxRow in new[] { "LocalRowFX", "RivalRowFX" })
                new GameObject(fxRow).transform.SetParent(board.transform, false);
            BuildTutorial(controller);
            board.SetActive(true);
        }

        static float RowY(E_Row row)
        {
            return ((int)row - 2.5f) * 4f;
        }

        /// <summary>
        /// A card as the prefab holds it: its collider (a card's width, clear of its neighbours) on the
        /// cards' layer, its drag collider out of the rays' way.
        /// </summary>
        static GameObject Card(string name)
        {
            GameObject card = new GameObject(name) { layer = CardsLayer };
            card.AddComponent<BoxCollider>().size = new Vector3(0.14f, 2f, 0.1f);
            NumsAnimator counter = card.AddComponent<NumsAnimator>();
            CardUI ui = card.AddComponent<CardUI>();
            GameHost.SetField(counter, "pow", GameHost.GetField<TextMeshPro>(ui, "healthText"));
            GameHost.SetField(ui, "allRenderObjects", new[] { ui.card3DFrame, ui.card3DImg, ui.cardBaseMesh });
            card.AddComponent<BeautifulDissolves.Dissolve>();
            card.AddComponent<CardController>().GetDragCollider().gameObject.layer = IgnoreRaycastLayer;
            return card;
        }

        /// <summary>
        /// A row and its pivots, each with one grid position per card the row can hold plus the slot
        /// the dragged card opens.
        /// </summary>
        static CardsController Row(Transform board, E_Row type)
        {
            GameObject row = new GameObject(RowNames[type]);
            row.transform.SetParent(board, false);
            row.transform.localPosition = new Vector3(0f, RowY(type), 0f);
            CardsController cards = row.AddComponent<CardsController>();
            GameHost.SetField(cards, "rowType", type);
            int slots = (type == E_Row.LOCAL_HAND || type == E_Row.RIVAL_HAND ? AppLauncher.instance.MaxNumberOfCardsOnHand : cards.GetMaxNumberOfCards()) + 1;
            foreach (string pivot in new[] { "oddPivotTR", "evenPivotTR" })
            {
                Transform pivotTransform = new GameObject(pivot).transform;
                pivotTransform.SetParent(row.transform, false);
                for (int i = 0; i < slots; i++)
                    new GameObject("Grid" + i).transform.SetParent(pivotTransform, false);
                GameHost.SetField(cards, pivot, pivotTransform);
            }
            return cards;
        }

        /// <summary>
        /// The board's TutorialController with the five scripts pointing back at it and at the match
        /// client, the objects the scripts find by name (the rows above among them; the pass button is
        /// the screen's PassBoutButton, GameHost.SceneButtons).
        /// </summary>
        static void BuildTutorial(BoardController board)
        {
            TutorialController tutorial = board._tutorial;
            ClientGame client = board.GetGameClient();
            SceneRef(tutorial, "clientGame", client);
            foreach (MonoBehaviour script in new MonoBehaviour[] { tutorial.tutorial0, tutorial.tutorial1, tutorial.tutorial2, tutorial.tutorial3, tutorial.tutorial4 })
            {
                SceneRef(script, "ControllerTut", tutorial);
                SceneRef(script, "clientGame", client);
            }
            tutorial.Canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
            foreach (string name in new[] { "RivalModule", "ImageRival", "ImageLocal" })
                new GameObject(name).transform.SetParent(board.transform, false);
        }

        static void SceneRef(object owner, string field, Component value)
        {
            Component placeholder = GameHost.GetField<Component>(owner, field);
            placeholder.gameObject.SetActive(false);
            Object.Destroy(placeholder.gameObject);
            GameHost.SetField(owner, field, value);
        }

        /// <summary>
        /// Where a typed name points on the board: a card named by its id ("MER_Wolf"; a row after it,
        /// "MER_Wolf RIVAL_FIELD", picks the row), the first of that id in the rows' order, else the
        /// active object of that name (a row: "LocalField").
        /// </summary>
        public static Vector3 PointAt(string name)
        {
            string[] parts = name.Split(' ');
            CardController card = Cards().FirstOrDefault(c => c.Value.GetId() == parts[0] && (parts.Length == 1 || c.Key == parts[1]) || c.Key == name && name.EndsWith("_HERO")).Value;
            if (card != null)
                return card.transform.position;
            GameObject go = GameObject.Find(name);
            if (go == null)
                throw new ArgumentException("No card or active object " + name);
            return go.transform.position;
        }

        static IEnumerable<KeyValuePair<string, CardController>> Cards()
        {
            BoardController board = Object.FindObjectOfType<BoardController>();
            if (board == null)
                yield break;
            foreach (E_Row row in RowNames.Keys)
                foreach (CardController card in LogicController.GetCardsFromRow(row))
                    yield return new KeyValuePair<string, CardController>(row.ToString(), card);
            foreach (CardController hero in new[] { board.LocalHero, board.RivalHero })
                if (hero != null)
                    yield return new KeyValuePair<string, CardController>(hero == board.LocalHero ? "LOCAL_HERO" : "RIVAL_HERO", hero);
        }

        /// <summary>
        /// The board as the player sees it: each row's cards by id with their power (a card offered as
        /// a target marked *; the rival's hand only counted), the leaders, the scores and whose turn.
        /// </summary>
        public static string Show()
        {
            BoardController board = Object.FindObjectOfType<BoardController>();
            if (board == null)
                throw new ArgumentException("No board");
            List<KeyValuePair<string, CardController>> cards = Cards().ToList();
            List<string> lines = RowNames.Keys.Select(row => row.ToString()).Concat(new[] { "LOCAL_HERO", "RIVAL_HERO" }).Select(row => row + ": "
                + (row == "RIVAL_HAND" ? cards.Count(c => c.Key == row) + " cards" : string.Join(", ", cards.Where(c => c.Key == row)
                    .Select(c => c.Value.GetId() + " " + c.Value.GetHP() + (c.Value.CheckIfTargetIsEnabled() ? " *" : ""))))).ToList();
            ScoresUI scores = board._boardUI.scoresUI;
            lines.Add("SCORE: " + GameHost.GetField<Text>(scores, "scorePlayerTXT").text + " - " + GameHost.GetField<Text>(scores, "scoreRivalTXT").text
                + (board.CheckLocalTurn() ? ", your turn" : ", rival's turn"));
            return string.Join(Environment.NewLine, lines);
        }
    }
}
