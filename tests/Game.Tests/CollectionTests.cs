/*
 * Drives the collection screen end to end through a TestGame host. Each test first calls
 * OpenCollection, which edits the signed-in user's server record, re-reads it into the game and
 * taps from the missions screen through the menu into the collection. The test then acts through
 * taps, clicks and drags and checks both the on-screen texts and the server's UserRecord. Private
 * fields of screens are read by their name strings through GameHost.GetField, so renaming one of
 * those fields breaks these tests only when they run. Waits that cross the server use game.Until;
 * UI-only changes get a fixed RunFrames.
 */
using System;
using System.Linq;
using GameServer;
using Host;
using I2.Loc;
using obsaren.game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CollectionTests
    {
        // Signs in a user past the first three missions (the menu locks the collection before) and
        // opens the collection from the menu.
        static UserRecord OpenCollection(TestGame game, int onboardingCollection, Action<UserRecord> arrange = null)
        {
            UserDataController.isDoingCollectionOnBoard = false; // a static: each test is a fresh launch
            game.SignInToMenu();
            // Single() throws unless the server holds exactly one user, so this relies on
            // SignInToMenu having created just the one account in this fresh TestGame.
            UserRecord user = game.Host.Server.State.Users.Single();
            // Edits go straight to the server's record; the game sees none of them until the
            // GetUser call below.
            user.MissionsFinished = 3;
            user.OnboardingCollection = onboardingCollection;
            user.LatestNewsId = 0; // keeps the menu's news badge, not part of these jobs, quiet
            // arrange runs after the defaults above, so a test can override them as well as add,
            // remove or change cards.
            if (arrange != null)
                arrange(user);
            bool refreshed = false;
            // Re-reads the user from the server and installs it as the game's userData; without
            // this the menu would still show the record as it was at sign-in.
            GetUserHelper.instance.GetUser(u => { UserDataController.instance.userData = u; refreshed = true; });
            game.Until(() => refreshed);
            // Sign-in ends on the missions screen, so Back is the way to the menu.
            game.Host.Tap("MissionsScreen", "BtnBack");
            game.Until(() => game.Screen<MenuScreen>().isOpen);
            game.Host.Tap("MenuScreen", "BtnColeccion");
            game.Until(() => game.Screen<CollectionScreen>().isOpen);
            // Extra time after the screen reports open, so the grid and deck list have filled
            // before callers read their texts.
            game.Host.RunFrames(1.5f);
            return user;
        }

        static T Field<T>(object owner, string name) { return GameHost.GetField<T>(owner, name); }
        static string Text(object owner, string name) { return Field<Text>(owner, name).text; }
        /// <summary>
        /// Returns null when the user owns no entry with that id, so reading Quantity on the result
        /// would then throw.
        /// </summary>
        static CardEntry Owned(UserRecord user, string id) { return user.Collection.Find(c => c.Id == id); }
        /// <summary>
        /// Orders by id so two decks with the same cards compare equal in any order; two wolves and
        /// a lancer give "MER_Wolf-2,THU_Lancer-1".
        /// </summary>
        static string Cards(DeckRecord deck) { return string.Join(",", deck.Cards.OrderBy(c => c.Id).Select(c => c.Id + "-" + c.Quantity)); }
        /// <summary>
        /// Screens show localized terms in upper case, so expected texts go through the same
        /// ToUpper.
        /// </summary>
        static string Loc(string term) { return ScriptLocalization.Get(term).ToUpper(); }

        static void Accept(TestGame game)
        {
            // Waiting for the alert first keeps the tap from landing before the alert screen is
            // open.
            game.Until(() => game.Screen<AlertScreen>().isOpen);
            game.Host.Tap("AlertScreen", "BtnAccept");
        }

        // The faction dropdown jumps to that faction's first page; the page buttons turn one page.
        static void FactionPage(TestGame game, int index, bool nextPage = false)
        {
            // The index travels as the tap's argument and selects that dropdown entry.
            game.Host.Tap("CollectionFilters", "BtnFaction", index.ToString());
            game.Host.RunFrames(1f);
            if (nextPage)
            {
                // "changePage true" turns one page forward.
                game.Host.TapLine("CollectionBigCardGrid changePage true".Split(' '));
                game.Host.RunFrames(1f);
            }
        }

        [Fact]
        public void CollectionJobBrowsesZoomsCraftsBreaksAndMelts()
        {
            using (TestGame game = new TestGame())
            {
                // Four wolves, two past the two copies Melt all keeps, and marked new so the zoom
                // has a mark to clear.
                UserRecord user = OpenCollection(game, 1, u => { Owned(u, "MER_Wolf").Quantity = 4; Owned(u, "MER_Wolf").New = 1; });
                CollectionScreen screen = game.Screen<CollectionScreen>();
                ZoomCardScreen zoom = game.Screen<ZoomCardScreen>();
                object grid = Field<object>(screen, "bigCardGrid");
                // Owned cards by faction, 8 a page: neutral 15 (2 pages), Thunderguard 6, Rebel Legion 6.
                Assert.Equal("1 /4", Text(grid, "pageText"));
                // The dust Melt all would yield; it matches the rise from 20 to 30 checked at the
                // end.
                Assert.Equal("+10", Text(screen, "dustCraftingAll"));

                // A new card zoomed is marked seen.
                game.Host.Click("Card MER_Wolf");
                // Waits on the server's record, so the seen mark must reach the server, not only
                // the game.
                game.Until(() => zoom.isOpen && Owned(user, "MER_Wolf").New == 0);
                Assert.Equal("4", Text(zoom, "cardCount"));
                game.Host.Tap("ZoomCardScreen", "BtnBack");

                // The crafting view lists every crafteable card; craft, then break, each after an alert.
                game.Host.Tap("CollectionFilters", "BtnCrafting");
                game.Host.RunFrames(1f);
                // Eight pages here against four in the owned view: this view also holds cards the
                // user does not own.
                Assert.Equal("1 /8", Text(grid, "pageText"));
                game.Host.Click("Card MER_Captain");
                game.Until(() => zoom.isOpen);
                game.Host.Tap("ZoomCardScreen", "BtnCreate");
                Accept(game);
                // The server's record changes first; the zoom's count text follows only once the
                // game has the reply, so each is awaited on its own.
                game.Until(() => user.Dust == 0 && Owned(user, "MER_Captain").Quantity == 2);
                game.Until(() => Text(zoom, "cardCount") == "2");
                game.Host.Tap("ZoomCardScreen", "BtnFuse");
                Accept(game);
                // Breaking the copy just made returns 20 dust, so the dust ends below its value
                // before the craft.
                game.Until(() => user.Dust == 20 && Owned(user, "MER_Captain").Quantity == 1);
                game.Until(() => Text(zoom, "cardCount") == "1");
                game.Host.Tap("ZoomCardScreen", "BtnBack");

                // Melt all: the copies past two go for dust, and the user is read again.
                game.Host.Tap("CollectionScreen", "BtnMeltAll");
                Accept(game);
                game.Until(() => user.Dust == 30 && Owned(user, "MER_Wolf").Quantity == 2);
                // Both texts come from the user as the game re-reads it, so they lag the server's
                // record checked above.
                game.Until(() => Text(screen, "dustUserCurrent") == "30" && Text(screen, "dustCraftingAll") == "+0");
            }
        }

        [Fact]
        public void DeckJobCreatesEditsSavesCopiesAndDeletes()
        {
            using (TestGame game = new TestGame())
            {
                UserRecord user = OpenCollection(game, 1);
                CollectionScreen screen = game.Screen<CollectionScreen>();
                object panel = Field<object>(screen, "collectionInsideDeck");
                object decks = Field<object>(screen, "collectionDecks");
                // Two decks before one is created, as the count of 3 after creation confirms.
                Assert.Equal("2 /8", Text(decks, "decksCountText"));

                game.Host.Tap("CollectionDecks", "BtnAcceptBottomElement");
                game.Until(() => game.Screen<CreateDeckSelectFactionScreen>().isOpen);
                game.Host.Click("Faction THUNDERGUARD");
                game.Until(() => game.Screen<CreateDeckInputNameScreen>().isOpen);
                // The name as typed; it is saved as "STORM RIDERS", upper case and without the
                // "!".
                game.Host.Tap("CreateDeckInputNameScreen", "OnValueChange", "Storm Riders!");
                game.Host.Tap("CreateDeckInputNameScreen", "BtnAccept");
                // A new deck opens in the editor empty, at 0 of 32 cards.
                game.Until(() => user.Decks.Count == 3 && Text(panel, "cardCount") == "0 /32");
                game.Host.RunFrames(1f);
                // The new deck is appended, so it sits at index 2 after the two existing ones.
                DeckRecord deck = user.Decks[2];
                // Faction 1 and the hero THU_HTesla come from choosing Thunderguard.
                Assert.Equal("STORM RIDERS|1|THU_HTesla", deck.Name + "|" + deck.FactionId + "|" + deck.Hero);
                Assert.Equal("3 /8", Text(decks, "decksCountText"));

                // Cards dragged from the grid into the deck, and one back out.
                game.Host.Drag("Card MER_Wolf", "insideDeck");
                game.Host.Drag("Card MER_Wolf", "insideDeck");
                // Index 1 is the Thunderguard page, where THU_Lancer is.
                FactionPage(game, 1);
                game.Host.Drag("Card THU_Lancer", "insideDeck");
                // LittleCard31 is one of the two wolves, since the deck saved below holds one wolf
                // and one lancer; this leaves 2 cards in 2 slots.
                game.Host.Drag("LittleCard31", "bigCardGrid");
                Assert.Equal("2 /32|2 /60", Text(panel, "cardCount") + "|" + Text(panel, "slotsCount"));

                // Holding a card of the deck zooms it until released.
                LittleCardView held = GameObject.Find("LittleCard30").GetComponent<LittleCardView>();
                ZoomCardFromDeck deckZoom = Field<ZoomCardFromDeck>(screen, "zoomCardFromDeck");
                // The pointer handlers are called directly on the view, with no tap through the
                // host.
                held.OnPointerDown(new PointerEventData(EventSystem.current));
                // An alpha of 1 marks the zoom shown; CardName holds the localized name in upper
                // case.
                game.Until(() => deckZoom.GetComponent<CanvasGroup>().alpha == 1f && Field<Text>(deckZoom, "CardName").text == Loc("Cards/MER_Wolf"));
                held.OnPointerUp(new PointerEventData(EventSystem.current));
                game.Until(() => deckZoom.GetComponent<CanvasGroup>().alpha == 0f);

                game.Host.Tap("CollectionInsideDeck", "BtnAcceptBottomElement");
                // The deck list entry is found by the saved, upper-case name.
                game.Until(() => Cards(deck) == "MER_Wolf-1,THU_Lancer-1" && GameObject.Find("Deck STORM RIDERS") != null);
                Assert.Equal(Loc("DeckCollection/AlertTopMazoUpdated"), Field<GameObject>(panel, "alertText").GetComponentInChildren<Text>().text);

                game.Host.Tap("Deck STORM RIDERS", "BtnCopy");
                // The copy opens in the editor, so the panel shows its two cards.
                game.Until(() => user.Decks.Count == 4 && Text(panel, "cardCount") == "2 /32");
                Assert.Equal("STORM RIDERS copy", user.Decks[3].Name);
                Assert.Equal(Cards(deck), Cards(user.Decks[3]));
                // The server's state changes before the game has its reply: wait for the game's side.
                game.Until(() => UserDataController.instance.userData.decks.Count == 4);
                // The list is built from the game's userData, so the copy's entry appears only
                // after the wait above.
                game.Host.RunFrames(1f);
                game.Host.Tap("CollectionFilters", "BtnBack");
                game.Until(() => GameObject.Find("Deck STORM RIDERS copy") != null);

                game.Host.Tap("Deck STORM RIDERS copy", "BtnDelete");
                Accept(game);
                // Deletion brings both the server and the count text back to three decks.
                game.Until(() => user.Decks.Count == 3 && Text(decks, "decksCountText") == "3 /8");
                Assert.Null(GameObject.Find("Deck STORM RIDERS copy"));
            }
        }

        [Fact]
        public void OnboardingLocksTheScreenUntilACardIsAddedRemovedAndTheDeckSaved()
        {
            using (TestGame game = new TestGame())
            {
                // OnboardingCollection 0 starts the collection onboarding at phase 0, with Back
                // and Crafting locked.
                UserRecord user = OpenCollection(game, 0);
                Func<int> phase = () => UserDataController.instance.userTemporaryData.onboardingCollectionPhase;
                Func<string, bool> open = name => GameObject.Find(name).GetComponent<Button>().interactable;
                Assert.Equal(0, phase());
                Assert.False(open("BtnBack") || open("BtnCrafting"));

                // Turning a page moves the onboarding to phase 1.
                game.Host.TapLine("CollectionBigCardGrid changePage true".Split(' '));
                game.Host.RunFrames(1f);
                Assert.Equal(1, phase());
                // Opening the starter deck moves it on by two phases, from 1 to 3.
                game.Host.Click("Deck Thunder Guard");
                game.Host.RunFrames(1.5f);
                Assert.Equal(3, phase());
                // The second page of faction 0 holds MER_ChainG.
                FactionPage(game, 0, true);
                game.Host.Drag("Card MER_ChainG", "insideDeck");
                Assert.Equal(4, phase());
                // At phase 4 Save stays locked until a card is also taken out.
                Assert.False(open("BtnAcceptBottomElement"));
                // LittleCard0 is the deck's first card, so one card leaves for the one added.
                game.Host.Drag("LittleCard0", "bigCardGrid");
                Assert.Equal(5, phase());
                Assert.True(open("BtnAcceptBottomElement"));

                game.Host.Tap("CollectionInsideDeck", "BtnAcceptBottomElement");
                // Saving ends the onboarding on the server and keeps the added card in the first
                // deck.
                game.Until(() => user.OnboardingCollection == 1 && user.Decks[0].Cards.Exists(c => c.Id == "MER_ChainG"));
                game.Until(() => open("BtnBack") && open("BtnCrafting"));
            }
        }

        [Fact]
        public void DeckRulesLimitCopiesSlotsAndCardsAndSlotBarsShowTheCosts()
        {
            using (TestGame game = new TestGame())
            {
                // The Thunderguard starter deck: 28 cards, 44 slots.
                OpenCollection(game, 1, u =>
                {
                    // Two THU_Colossus and one MANIO_FUEGO are owned only for the slot-limit steps
                    // below.
                    u.Collection.Add(new CardEntry { Id = "THU_Colossus", Quantity = 2 });
                    u.Collection.Add(new CardEntry { Id = "MANIO_FUEGO", Quantity = 1 });
                });
                object panel = Field<object>(game.Screen<CollectionScreen>(), "collectionInsideDeck");
                Func<string> error = () => Field<GameObject>(panel, "errorAlert").GetComponentInChildren<Text>().text;
                Func<string> counts = () => Text(panel, "cardCount") + "|" + Text(panel, "slotsCount");
                // The deck's block: a bar per slot cost, as wide as its cards.
                LayoutElement[] blockBars = Field<LayoutElement[]>(GameObject.Find("Deck Thunder Guard").GetComponent<DeckBlockView>(), "slot");
                // Seven bars, only the first four shown.
                Assert.Equal("True True True True False False False", string.Join(" ", blockBars.Select(b => b.gameObject.activeSelf)));
                // Each card is 100/60 of the bar's width: the 14 cards of this bar give about
                // 23.333, compared to three decimals.
                Assert.Equal(14 * 100f / 60f, blockBars[2].minWidth, 3);
                game.Host.Click("Deck Thunder Guard");
                // The starter deck: 28 cards in 44 slots.
                game.Until(() => counts() == "28 /32|44 /60");
                LayoutElement[] bars = Field<LayoutElement[]>(panel, "slot");
                Assert.Equal("True True True True", string.Join(" ", bars.Select(b => b.gameObject.activeSelf)));
                // The panel draws the same bars upright, so the same share shows as minHeight.
                Assert.Equal(14 * 100f / 60f, bars[2].minHeight, 3);

                // Copies: both MER_Wolf are in the deck; one MER_Captain is owned.
                game.Host.Drag("Placeholder MER_Wolf", "insideDeck");
                Assert.Equal(Loc("DeckCollection/LimiteDeCopias"), error());
                FactionPage(game, 0, true);
                game.Host.Drag("Card MER_Captain", "insideDeck");
                game.Host.Drag("Placeholder MER_Captain", "insideDeck");
                // The first MER_Captain went in (28 to 29 cards, 44 to 47 slots, so it takes 3
                // slots); a second is refused since only one is owned.
                Assert.Equal(Loc("DeckCollection/MoreCopiesOfThisCard"), error());
                Assert.Equal("29 /32|47 /60", counts());

                // Slots: 60 at most.
                FactionPage(game, 1);
                game.Host.Drag("Card THU_Colossus", "insideDeck");
                game.Host.Drag("Card THU_Colossus", "insideDeck");
                FactionPage(game, 0, true);
                game.Host.Drag("Card MANIO_FUEGO", "insideDeck");
                Assert.Equal(Loc("DeckCollection/AddingCardMaxSlotsReached"), error());
                // The two THU_Colossus took 47 to 57 slots, 5 each; MANIO_FUEGO would pass 60 and
                // is refused.
                Assert.Equal("31 /32|57 /60", counts());

                // Cards: 32 at most.
                game.Host.Drag("Card ARMADURAS_CORAZA1", "insideDeck");
                // One card in one slot, 57 to 58, reaches 32 cards.
                Assert.Equal("32 /32|58 /60", counts());
                // A literal text, not a localized term.
                Assert.Equal("COMPLETO", Text(panel, "slotsMainText"));
                Assert.Equal(3 * 100f / 60f, bars[3].minHeight, 3); // two THU_BorisS and the MER_Captain
                game.Host.Drag("Card ARMADURAS_CORAZA1", "insideDeck");
                // A 33rd card is refused although two slots remain free.
                Assert.Equal(Loc("DeckCollection/MazoEstaCompleto"), error());
                Assert.Equal("32 /32|58 /60", counts());
            }
        }

        [Fact]
        public void ZoomRefusesCraftingWithoutDustPastTwoCopiesAndBreakingWhatCannotBeRemade()
        {
            using (TestGame game = new TestGame())
            {
                UserRecord user = OpenCollection(game, 1, u =>
                {
                    // MER_SFire removed so it shows only as a placeholder; two TUERCAS_CHATARRA
                    // owned for the last check.
                    u.Dust = 50;
                    u.Collection.RemoveAll(c => c.Id == "MER_SFire");
                    u.Collection.Add(new CardEntry { Id = "TUERCAS_CHATARRA", Quantity = 2 });
                });
                ZoomCardScreen zoom = game.Screen<ZoomCardScreen>();
                // Opens a card's zoom, reads whether create and break are interactable and whether
                // the create button is shown, closes the zoom and returns e.g. "False True True".
                Func<string, string> buttons = card =>
                {
                    game.Host.Click(card);
                    game.Until(() => zoom.isOpen);
                    string shown = Field<Button>(zoom, "createButton").interactable + " " + Field<Button>(zoom, "breakButton").interactable
                        + " " + Field<GameObject>(zoom, "createButtonGO").activeSelf;
                    game.Host.Tap("ZoomCardScreen", "BtnBack");
                    return shown;
                };
                game.Host.Tap("CollectionFilters", "BtnCrafting");
                game.Host.RunFrames(1f);
                Assert.Equal("False True True", buttons("Card MER_Wolf"));        // two copies already
                Assert.Equal("False True True", buttons("Card MER_Captain"));     // 100 dust, 50 held
                Assert.Equal("True False True", buttons("Placeholder MER_SFire")); // none to break
                // A tap on a disabled button is refused: no alert, nothing sent.
                foreach (string[] tap in new[] { new[] { "Card MER_Captain", "BtnCreate" }, new[] { "Placeholder MER_SFire", "BtnFuse" } })
                {
                    // Each pair opens a card and taps its disabled button.
                    game.Host.Click(tap[0]);
                    game.Until(() => zoom.isOpen);
                    game.Host.Tap("ZoomCardScreen", tap[1]);
                    game.Host.RunFrames(1f);
                    Assert.False(game.Screen<AlertScreen>().isOpen, tap[1]);
                    game.Host.Tap("ZoomCardScreen", "BtnBack");
                }
                // Dust, the captain count and the missing MER_SFire are all as set before the
                // taps.
                Assert.Equal("50 1 False", user.Dust + " " + Owned(user, "MER_Captain").Quantity + " " + user.Collection.Exists(c => c.Id == "MER_SFire"));

                game.Host.Tap("CollectionFilters", "BtnBack");
                // Back returns to the owned view; page 3 holds TUERCAS_CHATARRA.
                FactionPage(game, 3);
                Assert.Equal("False False False", buttons("Card TUERCAS_CHATARRA")); // not crafteable, two copies
            }
        }

        [Fact]
        public void FiltersNarrowTheGridByExpansionAndRarityAndAlertWhenNothingMatches()
        {
            using (TestGame game = new TestGame())
            {
                OpenCollection(game, 1);
                CollectionFiltersScreen filters = game.Screen<CollectionFiltersScreen>();
                object grid = Field<object>(game.Screen<CollectionScreen>(), "bigCardGrid");
                // Opens the filter screen, sets the expansion dropdown and each rarity toggle
                // directly on the controls, then taps the given handler.
                Action<string, int, bool[]> filter = (handler, expansion, rarities) =>
                {
                    game.Host.Tap("CollectionFilters", "BtnFilter2");
                    game.Until(() => filters.isOpen);
                    Field<Dropdown>(filters, "expansionDropdown").value = expansion;
                    Toggle[] toggles = Field<Toggle[]>(filters, "slotToggle");
                    // Indexes rarities by toggle, so the array needs an entry per toggle.
                    for (int i = 0; i < toggles.Length; i++)
                        toggles[i].isOn = rarities[i];
                    game.Host.Tap("CollectionFiltersScreen", handler);
                    game.Host.RunFrames(1f);
                };
                game.Host.Tap("CollectionFilters", "BtnCrafting");
                game.Host.RunFrames(1f);

                // Outcast: 10 crafteable cards over the 5 factions; of them the epics, one in 4 factions.
                filter("BtnFilter", 2, new[] { true, true, true, true });
                // Expansion 2 with all four rarities: five pages.
                Assert.Equal("1 /5", Text(grid, "pageText"));
                filter("BtnFilter", 2, new[] { false, false, true, false });
                // Only the third rarity: four pages, one per faction that has one.
                Assert.Equal("1 /4", Text(grid, "pageText"));
                // A filter that matches closes the filter screen.
                Assert.False(filters.isOpen);

                filter("BtnFilter", 0, new[] { false, false, false, false });
                // No rarity matches nothing: an alert opens, the filter screen stays open and the
                // grid keeps its last pages.
                Assert.True(game.Screen<AlertScreen>().isOpen && filters.isOpen);
                Assert.Equal("1 /4", Text(grid, "pageText"));
                game.Host.Tap("AlertScreen", "BtnAccept");

                game.Host.Tap("CollectionFiltersScreen", "BtnFilterReset");
                game.Host.RunFrames(1f);
                // Reset brings back the crafting view's full eight pages.
                Assert.Equal("1 /8", Text(grid, "pageText"));
            }
        }
    }
}
