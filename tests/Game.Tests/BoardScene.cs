using System;
using System.Linq;
using System.Reflection;
using Host;
using obsaren.game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The gameplay scene's own objects beyond the screens the host gives every scene: the board
    /// with a row per hand and field (its odd and even pivots holding the grid positions; the spawn
    /// points stay blank), the pool's card prefab (renderers, power counter, dissolve on its root)
    /// and the drag placeholder card, the match client, the rows' FX anchors, the score counters.
    /// </summary>
    public static class BoardScene
    {
        /// <summary>
        /// Builds the board whenever a gameplay scene loads, after the host has made its screens.
        /// </summary>
        public static void BuildOnGameplayLoad()
        {
            Action<string> hostBuilder = SceneManager.sceneBuilder;
            SceneManager.sceneBuilder = name =>
            {
                hostBuilder(name);
                if (name.StartsWith("Gameplay"))
                    Build();
            };
        }

        public static BoardController Build()
        {
            GameObject board = new GameObject("BoardController");
            board.SetActive(false);
            BoardController controller = board.AddComponent<BoardController>();
            controller.rowsBoard = new[] { E_Row.LOCAL_HAND, E_Row.LOCAL_FIELD, E_Row.RIVAL_FIELD, E_Row.RIVAL_HAND }
                .Select(row => new BoardController.CardsControllerRow { rowType = row, controller = Row(board.transform, row) }).ToArray();
            controller._boardUI = Object.FindObjectOfType<BoardUI>();
            GameHost.SetField(controller, "gameClient", board.AddComponent<ClientGame>());

            GameObject prefab = Card("CardPrefab");
            prefab.AddComponent<CardDragController>();
            prefab.SetActive(false);
            GameHost.SetField(GameHost.GetField<CardsUIPool>(controller, "cardsUIPool"), "cardPrefab", prefab);
            controller.fakeCard = Card("FakeCard").GetComponent<CardController>();
            controller.fakeCard.transform.SetParent(board.transform, false);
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
            board.SetActive(true);
            return controller;
        }

        private static GameObject Card(string name)
        {
            GameObject card = new GameObject(name);
            card.AddComponent<BoxCollider>();
            NumsAnimator counter = card.AddComponent<NumsAnimator>();
            CardUI ui = card.AddComponent<CardUI>();
            GameHost.SetField(counter, "pow", GameHost.GetField<TextMeshPro>(ui, "healthText"));
            GameHost.SetField(ui, "allRenderObjects", new[] { ui.card3DFrame, ui.card3DImg, ui.cardBaseMesh });
            card.AddComponent<BeautifulDissolves.Dissolve>();
            card.AddComponent<CardController>();
            return card;
        }

        /// <summary>
        /// A row and its pivots, each with one grid position per card the row can hold plus the
        /// slot the dragged card opens.
        /// </summary>
        private static CardsController Row(Transform board, E_Row type)
        {
            GameObject row = new GameObject("Row_" + type);
            row.transform.SetParent(board, false);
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
        /// The local side drags a card from its hand onto its row as a finger would: pressed on the
        /// card (what the controller's ray pick does), moved past the drag threshold to the right of
        /// the field, released; the controller's own drag states play it.
        /// </summary>
        public static void Drag(TestGame game, ClientControllerLocal local, CardController card)
        {
            FieldInfo state = typeof(ClientControllerLocal).GetField("_interactionState", BindingFlags.Instance | BindingFlags.NonPublic);
            Input.mousePosition = card.GetCurrentPosition();
            GameHost.SetField(local, "selectedCard", card);
            GameHost.SetField(local, "_cardSelectedInitPosition", Input.mousePosition);
            typeof(ClientControllerLocal).GetMethod("OnTouch", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(local, new object[] { card });
            state.SetValue(local, Enum.Parse(state.FieldType, "SELECTED_CARD"));
            Input.mousePosition = new Vector3(3f, 0f, 3f);
            game.Until(() => state.GetValue(local).ToString() == "DRAGGING_CARD");
            game.Host.RunFrames(0.2f);
            Input.SetMouseButtonUpForNextFrame(0);
            game.Until(() => state.GetValue(local).ToString() == "NONE");
        }
    }
}
