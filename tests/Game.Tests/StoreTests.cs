/*
 * Covers missions, pack opening, gold and real-money purchases and the promotion by editing the
 * host server's user record, refreshing the client and tapping through the menus. User assumes
 * exactly one server user, which SignInToMenu creates. Refresh reloads that user into
 * UserDataController, so server edits show in the client before screens open. OpenStore combines
 * sign-in, edit, refresh and menu taps, then waits for all six pack buttons. Most checks read
 * private UI fields through GameHost.GetField and poll with game.Until, because server calls and
 * animations finish over later frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Host;
using I2.Loc;
using obsaren.game;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using welvalin.core;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Missions, card packs, the store and the promotion (jobs 7, 10 and 11).
    /// </summary>
    public class StoreTests
    {
        [Fact]
        public void MissionsShowProgressAnimateACompletedOneAndStartAMatchAgainstTheBot()
        {
            using (TestGame game = new TestGame())
            {
                game.SignInToMenu();
                List<MissionItemUI> slots = Slots(game.Screen<MissionsScreen>());
                // The three slots show the onboarding missions in order, with the first at
                // progress 0/1 and a pack as reward.
                Assert.Equal(new[] { "Finish the tutorial", "Win a match against the bot", "Win another match" }, slots.Select(s => Text(s, "missionDescriptionTxt")));
                Assert.Equal("0/1", Text(slots[0], "progressMissionTxt"));
                Assert.Equal("+1 PACK", Text(slots[0], "rewardTxt"));
                // Only the first slot's top icon uses UI/JUGAR; the other two use UI/BLOQUEADO.
                Assert.Equal(new[] { "UI/JUGAR", "UI/BLOQUEADO", "UI/BLOQUEADO" }.Select(ScriptLocalization.Get), slots.Select(s => Text(s, "topIconTxt")));

                // The last tutorial match ends as ResultingScreen ends it; the server completes the mission and gives its pack.
                UserDataController.instance.userData.AdvanceOnboardingTutorialPhase(1);
                UserRecord user = User(game);
                // The server marks the mission finished, gives one pack and queues one completion
                // animation.
                game.Until(() => user.MissionsFinished == 1);
                Assert.Single(user.Packs);
                Assert.Single(user.MissionsAnimationsPending);

                // Back in the menu the completion is played, then reported done.
                MissionsScreen missions = ReturnToMenu(game);
                slots = Slots(missions);
                game.Until(() => user.MissionsAnimationsPending.Count == 0);
                // The refilled slot 1 now shows the next onboarding mission with UI/JUGAR and a
                // +100 reward, and the bubble counts 1.
                game.Until(() => Text(slots[1], "topIconTxt") == ScriptLocalization.Get("UI/JUGAR"));
                Assert.Equal("Win a match against the bot", Text(slots[1], "missionDescriptionTxt"));
                Assert.Equal("+100", Text(slots[1], "rewardTxt"));
                Assert.Equal("1", Text(missions, "bubbleNumberTxt"));
                // Every slot, the refilled one too, ends fully shown.
                game.Until(() => slots.All(s => s.GetComponent<CanvasGroup>().alpha == 1f), 5);

                // With fewer than 3 missions finished a mission starts a match against the bot.
                Assert.Equal(0, StartMission(game, slots[1]));
                // Choosing the mission closes the missions screen and opens deck selection.
                Assert.False(missions.isOpen);
            }
        }

        [Fact]
        public void AMissionTimerThatRunsOutRefreshesTheUserAndAfterTheOnboardingAMissionGoesOnline()
        {
            using (TestGame game = new TestGame())
            {
                // No onboarding missions, and each mission waits 4 s before it opens.
                game.Host.Server.MissionsData.Onboarding.Clear();
                game.Host.Server.MissionsData.RefillSeconds = 4;
                game.SignInToMenu();
                MissionsScreen missions = game.Screen<MissionsScreen>();
                List<MissionItemUI> slots = Slots(missions);
                Assert.All(slots, s => Assert.Equal(ScriptLocalization.Get("UI/BLOQUEADO"), Text(s, "topIconTxt")));
                // With RefillSeconds 4, the next-mission timer reads at most 00:00:04.
                Assert.Matches("^00:00:0[0-4]$", Text(missions, "timerNextMissionTxt"));

                // Changed on the server only; the client's own count is checked below, after the
                // timer's refresh has run.
                User(game).MissionsFinished = 4;
                // Allows up to 600 s, far beyond the 4 s refill, for every slot's icon to turn to
                // UI/JUGAR.
                game.Until(() => slots.All(s => Text(s, "topIconTxt") == ScriptLocalization.Get("UI/JUGAR")), 600);
                Assert.Equal(4, UserDataController.instance.userData.missionsFinished);
                // Past the onboarding, a mission opens deck selection with mode 1, online.
                Assert.Equal(1, StartMission(game, slots[0]));
            }
        }

        [Fact]
        public void APendingPackDraggedOntoTheSocketRevealsItsFourCardsAndIsOpened()
        {
            using (TestGame game = new TestGame())
            {
                game.SignInToMenu();
                UserRecord user = User(game);
                // Uses the server's next id and increments NextId, so later records don't reuse
                // it.
                user.Packs.Add(new PackRecord { Id = game.Host.Server.State.NextId++, PackType = BackEndManager.PackType.NORMAL });
                user.MissionsFinished = 4;
                // Reloads the user so the menu sees the new pack and the finished missions.
                Refresh(game);
                game.Host.Tap("MissionsScreen", "BtnBack");
                game.Host.Tap("MenuScreen", "BtnCards");

                PackOpenScreen screen = game.Screen<PackOpenScreen>();
                // Waits until the screen has the pack's card ids and accepts drags.
                game.Until(() => GameHost.GetField<bool>(screen, "hasCardIDs") && GameHost.GetField<bool>(screen, "dragInteractionEnabled"));
                Assert.Equal("1", screen.NumberOfPackTextVanilla.text);
                // The cards the server holds for the pack before opening, kept to compare with the
                // reveal.
                List<string> drawn = user.Packs[0].Cards.Select(c => c.Id).ToList();
                Assert.Equal(4, drawn.Count);
                // Quantities before opening; a card not yet owned counts from 0 below.
                Dictionary<string, int> owned = user.Collection.ToDictionary(c => c.Id, c => c.Quantity);

                game.Host.Tap("PackGestures", "DragVanillaPack");
                List<GameObject> cards = screen.PackOpenSystem.GetComponent<PackAnimatorController>().RewardCards;
                game.Until(() => cards.All(c => c.activeInHierarchy));
                // The cards are revealed in the server's order.
                Assert.Equal(drawn, cards.Select(c => c.GetComponent<RewardCard>().myCard.Id));

                game.Host.Tap("PackGestures", "FlipCards");
                // Flipping opens the pack on the server, which removes it from the user.
                game.Until(() => user.Packs.Count == 0);
                // Grouping handles duplicates: a card drawn twice that was owned once must end at
                // 3.
                foreach (IGrouping<string, string> card in drawn.GroupBy(id => id))
                    Assert.Equal((owned.TryGetValue(card.Key, out int had) ? had : 0) + card.Count(), user.Collection.Single(c => c.Id == card.Key).Quantity);
                game.Until(() => screen.NumberOfPackTextVanilla.text == "0");
                Assert.Equal(0, UserDataController.instance.userData.GetTotalPendingPacks());
            }
        }

        [Fact]
        public void AGoldPackIsBoughtWithTheUsersGoldAndTheUserRefreshed()
        {
            using (TestGame game = new TestGame())
            {
                StoreScreen store = OpenStore(game, 300, 1);
                // The first gold pack the user can pay is selected.
                Assert.Equal(3, GameHost.GetField<BtnPackItem>(store, "btnPackTouched").id);
                game.Host.Tap("StoreScreen", "BtnConfirmBuy");

                UserRecord user = User(game);
                game.Until(() => user.Packs.Count == 1);
                // 300 gold down to 200 after one pack.
                Assert.Equal(200, user.Gold);
                // The pack counter shows the refreshed user's single pack.
                game.Until(() => GameHost.GetField<GameObject>(store, "CounterPacks").GetComponent<Text>().text == "1");
                Assert.Equal(200, UserDataController.instance.userData.gold);
                Assert.Equal(1, UserDataController.instance.userData.GetTotalPendingPacks());
            }
        }

        [Fact]
        public void TheStoreOnboardingBuysTheGoldPackThenEndsOnTheServerAndClosesTheStore()
        {
            using (TestGame game = new TestGame())
            {
                // After the second mission: its 100 gold, only the store open.
                StoreScreen store = OpenStore(game, 100, 0, 2);
                // Back stays disabled during the store onboarding.
                Assert.False(GameHost.GetField<Button>(store, "ButtonBack").interactable);
                game.Host.Tap("StoreScreen", "BtnConfirmBuy");

                UserRecord user = User(game);
                // Up to 60 s for the onboarding to end on the server, by which time the 100 gold
                // is spent on a single pack.
                game.Until(() => user.OnboardingStore == 1, 60);
                Assert.Equal(0, user.Gold);
                Assert.Single(user.Packs);
                game.Until(() => !store.isOpen);
            }
        }

        [Fact]
        public void AGoldPackBeyondTheUsersGoldIsNotAskedFor()
        {
            using (TestGame game = new TestGame())
            {
                StoreScreen store = OpenStore(game, 50, 1);
                // With only 50 gold the pack with id 3 isn't preselected, so it is chosen by hand
                // through its index in FindObjectsOfType.
                game.Host.Tap("BtnPackItem", "OnPointerDown", UnityEngine.Object.FindObjectsOfType<BtnPackItem>().ToList().FindIndex(p => p.id == 3).ToString());
                game.Host.Tap("StoreScreen", "BtnConfirmBuy");
                game.Host.RunFrames(1);

                // The store's alert is fully shown, and the server record keeps its gold and has
                // no pack.
                Assert.Equal(1f, GameHost.GetField<GameObject>(store, "alertStore").GetComponent<CanvasGroup>().alpha);
                Assert.Equal(50, User(game).Gold);
                Assert.Empty(User(game).Packs);
                Assert.True(store.isOpen);
            }
        }

        [Fact]
        public void ARealMoneyPackIsRefusedUnpaidAndGrantedOnceForThePaidReceipt()
        {
            using (TestGame game = new TestGame())
            {
                // Without gold for a gold pack the first real-money pack is selected.
                StoreScreen store = OpenStore(game, 50, 1);
                Assert.Equal("vanilla_pack_1", GameHost.GetField<BtnPackItem>(store, "btnPackTouched").packStoreId);
                UserRecord user = User(game);

                // With no purchase result set yet, the attempt ends at Error200 and uses no
                // receipt.
                game.Host.Tap("StoreScreen", "BtnConfirmBuy");
                AwaitPopup(game, "Popup/Error200");
                Assert.Empty(user.Packs);
                Assert.Empty(game.Host.Server.State.UsedReceipts);

                // The next purchase succeeds with receipt-1, which the server records as used when
                // it grants the pack.
                UnityPurchasing.SetNextPurchaseResultForTest(true, "receipt-1");
                game.Host.Tap("StoreScreen", "BtnConfirmBuy");
                game.Until(() => user.Packs.Count == 1);
                Assert.Equal(new[] { "receipt-1" }, game.Host.Server.State.UsedReceipts);
                // Waits until the client holds the pack and the transaction has finished, then
                // checks the session's purchase count.
                game.Until(() => UserDataController.instance.userData.GetTotalPendingPacks() == 1 && !GameHost.GetField<bool>(store, "transactionInProgress"));
                Assert.Equal(1, UserDataController.instance.userTemporaryData.purchaseOnSession);

                // The same receipt again is refused by the server.
                UnityPurchasing.SetNextPurchaseResultForTest(true, "receipt-1");
                game.Host.Tap("StoreScreen", "BtnConfirmBuy");
                AwaitPopup(game, "Popup/Error000");
                Assert.Single(user.Packs);
            }
        }

        [Fact]
        public void ThePromotionOpensAfterLeavingTheStoreAndBuysItsPackOnlyWhenPaid()
        {
            using (TestGame game = new TestGame())
            {
                game.Host.Server.Store.Promotion.Active = 1;
                game.Host.Server.Store.Promotion.ShowAfterLose = 3;
                // Store onboarding done and 4 missions finished; leaving the store then opens the
                // promotion.
                OpenStore(game, 50, 1, 4);
                game.Host.Tap("StoreScreen", "BtnBack");
                PurchaseScreen promo = game.Screen<PurchaseScreen>();
                game.Until(() => promo.isOpen);
                UserRecord user = User(game);

                // Restore purchases is tapped first; with no paid result set, the purchase still
                // ends at Error200 and grants nothing.
                game.Host.Tap("PurchaseScreen", "BtnRestorePurchases");
                game.Host.Tap("PurchaseScreen", "BtnPurchase");
                AwaitPopup(game, "Popup/Error200");
                Assert.Empty(user.Packs);

                UnityPurchasing.SetNextPurchaseResultForTest(true, "promo-receipt");
                game.Host.Tap("PurchaseScreen", "BtnPurchase");
                AwaitPopup(game, "Popup/BuyCompleted");
                // One paid promotion receipt grants 5 packs.
                Assert.Equal(5, user.Packs.Count);
                Assert.Equal(new[] { "promo-receipt" }, game.Host.Server.State.UsedReceipts);
                Assert.Equal(5, UserDataController.instance.userData.GetTotalPendingPacks());
                game.Until(() => !promo.isOpen);
            }
        }

        private static string Text(object screen, string field)
        {
            // Reads a private Text field by reflection; screen can be any component holding one.
            return GameHost.GetField<Text>(screen, field).text;
        }

        private static UserRecord User(TestGame game)
        {
            // Single throws unless exactly one user exists.
            return game.Host.Server.State.Users.Single();
        }

        private static List<MissionItemUI> Slots(MissionsScreen missions)
        {
            return GameHost.GetField<List<MissionItemUI>>(missions, "missionButtons");
        }

        // The user fetched again, as the menu's buttons do (MenuScreen.BtnColeccion).
        private static void Refresh(TestGame game)
        {
            bool done = false;
            // Assigns the fetched user to UserDataController; done lets the test wait for the
            // callback.
            GetUserHelper.instance.GetUser(u => { UserDataController.instance.userData = u; done = true; });
            game.Until(() => done);
        }

        // Back to the menu as a finished match goes (BoardUI.LoadMenu): the boot actions run again,
        // then the missions screen opens.
        private static MissionsScreen ReturnToMenu(TestGame game)
        {
            MissionsScreen old = game.Screen<MissionsScreen>();
            // A new MenuScene builds a new missions screen; waiting for an instance other than old
            // avoids reading the one being replaced.
            Core.instance.EnterNewScene(new MenuScene());
            game.Until(() => game.Screen<MissionsScreen>() != old && game.Screen<MissionsScreen>().isOpen);
            return game.Screen<MissionsScreen>();
        }

        // A tap on a mission; returns the match kind the deck choice opens with, as its mode list shows
        // it (0 bot, 1 online).
        private static int StartMission(TestGame game, MissionItemUI slot)
        {
            // The tap's argument is the slot's index among FindObjectsOfType results.
            game.Host.Tap("MissionItemUI", "OnPointerDown", Array.IndexOf(UnityEngine.Object.FindObjectsOfType<MissionItemUI>(), slot).ToString());
            SelectDeckScreen decks = game.Screen<SelectDeckScreen>();
            game.Until(() => decks.isOpen);
            return GameHost.GetField<Dropdown>(decks, "typeOfGameDropdown").value;
        }

        // Signed in with the given gold, store onboarding flag and missions finished, from the menu into the store.
        private static StoreScreen OpenStore(TestGame game, int gold, int onboardingStore, int missionsFinished = 4)
        {
            game.SignInToMenu();
            UserRecord user = User(game);
            user.Gold = gold;
            user.OnboardingStore = onboardingStore;
            user.MissionsFinished = missionsFinished;
            Refresh(game);
            game.Host.Tap("MissionsScreen", "BtnBack");
            game.Host.Tap("MenuScreen", "BtnStore");
            StoreScreen store = game.Screen<StoreScreen>();
            // Six pack buttons mean the store has built its list.
            game.Until(() => GameHost.GetField<List<BtnPackItem>>(store, "PacksList").Count == 6);
            return store;
        }

        private static void AwaitPopup(TestGame game, string term)
        {
            PopupInfoScreen popup = game.Screen<PopupInfoScreen>();
            // Waits for the popup with the localized term and then for it to close, so the next
            // step starts with no popup open.
            game.Until(() => popup.isOpen && Text(popup, "descriptionText") == ScriptLocalization.Get(term));
            game.Until(() => !popup.isOpen);
        }
    }
}
