using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using welvalin.ui;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Plays Unity's part for the game: starts the server stand-in, builds the launch scene and the
    /// screens of every loaded scene, runs frames and delivers taps.
    /// </summary>
    public class GameHost
    {
        public const float FrameTime = 1f / 30f;

        public GameServer.Server Server { get; private set; }

        private static GameObject listedScreen;

        public Photon.Cloud.RelayServer Relay { get; private set; }

        /// <summary>
        /// Starts the server stand-in on this machine unless GAME_SERVER_URL already names one, then
        /// makes the launch scene's objects.
        /// </summary>
        public void Start()
        {
            string dataDir = Application.persistentDataPath;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
            {
                int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 0;
                Server = GameServer.Server.Start(port, Path.Combine(dataDir, "server"));
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
            }
            // The Photon stand-in's relay: on PHOTON_PORT unless one listens there already (another
            // host's); without PHOTON_PORT on a free port, which this process's clients then use.
            string photonPort = Environment.GetEnvironmentVariable("PHOTON_PORT");
            try
            {
                Relay = Photon.Cloud.RelayServer.Start(int.TryParse(photonPort, out int rp) ? rp : 0);
                if (string.IsNullOrEmpty(photonPort))
                    Environment.SetEnvironmentVariable("PHOTON_PORT", Relay.Port.ToString());
            }
            catch (System.Net.Sockets.SocketException)
            {
                Console.WriteLine("host: a Photon relay already listens on " + photonPort);
            }
            // GAME_SIGNED_IN: the user signs in to Play Games, and to Facebook when the game asks, as
            // this id, with the Facebook friends that FACEBOOK_FRIENDS names ("id=First Last,...").
            string signedIn = Environment.GetEnvironmentVariable("GAME_SIGNED_IN");
            if (!string.IsNullOrEmpty(signedIn))
            {
                Facebook.Unity.FB.SetLoggedInForTest(signedIn, "token");
                Facebook.Unity.FB.LogOut();
                Facebook.Unity.FB.SetFriendsForTest((Environment.GetEnvironmentVariable("FACEBOOK_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(f => f.Split('=')).ToDictionary(f => f[0].Trim(), f => f[1].Trim()));
                Social.SetSignedInForTest(signedIn);
            }
            SceneManager.sceneBuilder = BuildScene;
            SceneManager.sceneDataBuilder = BuildSceneData;
            BuildLaunchScene();
        }

        public void Stop()
        {
            if (Server != null)
                Server.Stop();
            EngineLoop.Reset();
            if (Relay != null)
                Relay.Stop();
        }

        /// <summary>
        /// The launch scene: the game's sound pool with one blank track per music list, and AppLauncher
        /// with its settings as the scene sets them.
        /// </summary>
        private void BuildLaunchScene()
        {
            SoundsGamePool sounds = new GameObject("SoundsGamePool").AddComponent<SoundsGamePool>();
            foreach (string list in new[] { "gameMusic", "gameMusicFinalBout" })
                SetField(sounds, list, new List<AudioClip> { new AudioClip() });
            Object.DontDestroyOnLoad(sounds.gameObject);
            AppLauncher launcher = new GameObject("AppLauncher").AddComponent<AppLauncher>();
            launcher.facebookPopup.gameObject.SetActive(false);
            launcher.popupMainInitErrors.gameObject.SetActive(false);
            if (Environment.GetEnvironmentVariable("GAME_DEVELOPER_MODE") == "1")
            {
                launcher.DeveloperMode = true;
                launcher.ReleaseMode = false;
            }
        }

        /// <summary>
        /// Every scene gets a ScreensController listing one object per screen class of the game.
        /// </summary>
        private void BuildScene(string sceneName)
        {
            GameObject controllerObject = new GameObject("ScreensController");
            ScreensController controller = controllerObject.AddComponent<ScreensController>();
            List<ScreenBase> screens = new List<ScreenBase>();
            foreach (Type type in typeof(ScreenBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ScreenBase)) && !t.IsAbstract))
            {
                GameObject screen = GameObject.CreateSceneObject(type.Name);
                screen.transform.SetParent(controllerObject.transform, false);
                listedScreen = screen;
                screens.Add((ScreenBase)screen.AddComponent(type));
            }
            listedScreen = null;
            SetField(controller, "screensList", screens);
            WireSceneData(controllerObject, screens);
            foreach (ScreenBase screen in screens)
            {
                // The scene's buttons named after the screen's handlers (the game finds some by name).
                foreach (MethodInfo m in screen.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name.StartsWith("Btn") && m.GetParameters().Length == 0 && !GetField<List<NavigationItem>>(screen.navigation, "items").Any(i => i.name == m.Name))
                        AddSceneButton(screen, m.Name, typeof(Button));
            }
            foreach (KeyValuePair<string, string> link in SceneLinks)
            {
                string[] to = link.Key.Split('.'), from = link.Value.Split('.');
                ScreenBase target = screens.First(s => s.GetType().Name == to[0]), source = screens.First(s => s.GetType().Name == from[0]);
                SetField(target, to[1], GetField<object>(source, from[1]));
            }
            StoreScene.Build(screens);
            // The deck list's item is a prefab: an asset, out of the scene; the match kinds (bot, online).
            SelectDeckScreen decks = screens.OfType<SelectDeckScreen>().First();
            Object.Destroy(GetField<GameObject>(decks, "itemPrefab"));
            SetField(decks, "itemPrefab", Resources.Load<SelectDeckView>("SelectDeckItem").gameObject);
            GetField<Dropdown>(decks, "typeOfGameDropdown").AddOptions(new List<string> { "IA", "ONLINE" });
            // The developer menu's scene also holds the forced board's loading check.
            if (sceneName == "Launcher_Menu")
                new GameObject("test_load_cards").AddComponent<test_load_cards>();
            if (sceneName.StartsWith("Gameplay"))
                BoardScene.Build();
        }

        /// <summary>
        /// Fields that the scene points at an object of another screen ("Class.field" -> "Class.field").
        /// </summary>
        public static readonly Dictionary<string, string> SceneLinks = new Dictionary<string, string>
        {
            { "UserOptionsScreen.userNameMenuBoard", "MenuScreen.username" },
        };

        /// <summary>
        /// Lists of scene objects that the game's code indexes, with the number of objects the
        /// scene gives each ("Class.field").
        /// </summary>
        public static readonly Dictionary<string, int> SceneListSizes = new Dictionary<string, int>
        {
            { "MissionsScreen.missionButtons", 3 },
            { "StoreScreen.PackTypeItems", 2 },
            { "UserOptionsScreen.dropdownIcons", 2 },
            { "CollectionBigCardGrid.cardsParent", 8 },
            { "CollectionBigCardGrid.BigCardCountText", 8 },
            { "CollectionDecks.deck", 0 },
            { "DeckBlockView.slot", 7 },
            { "CollectionInsideDeck.slot", 4 },
            { "CollectionFiltersScreen.slotToggle", 4 },
            { "SelectDeckView.slot", 7 },
        };

        /// <summary>
        /// Components the scene's objects carry beyond blanks ("Class.field" -> component), wired
        /// as scene data in turn: the game-type dropdown's navigation item.
        /// </summary>
        public static readonly Dictionary<string, Type> SceneComponents = new Dictionary<string, Type>
        {
            { "SelectDeckScreen.typeOfGameDropdown", typeof(UINavItemUGUI) },
        };

        /// <summary>
        /// Buttons that the game's code reaches through a field ("Class.field" -> the handler it calls). Each
        /// is one of the screen's navigation items, named after its handler (a field that calls none: after
        /// the field).
        /// </summary>
        public static readonly Dictionary<string, string> SceneButtons = new Dictionary<string, string>
        {
            { "MenuScreen.bottonCenter1", "BtnStartIA" },
            { "MenuScreen.bottonCenter2", "BtnOnline" },
            { "MenuScreen.bottonCenter3", "BtnColeccion" },
            { "UserOptionsScreen.toggleMusic", "BtnMusicaToggle" },
            { "UserOptionsScreen.toggleEffects", "BtnSonidosToggle" },
            { "UserOptionsScreen.dropdownLanguage", "BtnIdioma" },
            { "UserOptionsScreen.userNameInputField", "BtnChangeName" },
            { "UserOptionsScreen.facebookBtnGO", "BtnFacebook" },
            { "UserOptionsScreen.playservicesBtnGO", "BtnPlayServices" },
            { "LoginForcedPopupScreen.UsernameInput", "BtnChangeName" },
            { "LoginForcedPopupScreen.ButtonContinue", "BtnAccept" },
            { "MenuScreen_test.inputField", "inputField" },
            { "ZoomCardScreen.createButton", "BtnCreate" },
            { "ZoomCardScreen.breakButton", "BtnFuse" },
            { "ShareModalVIew.BtnShareFacebookInv", "BtnShareFacebookInvite" },
            { "TurnsAndBoutUI.EndBoutButtonTR", "PassBoutButton" },
            { "ZoomCardScreen.backButton", "BtnBack" },
            { "PackOpenScreen.BackMenuBtn", "BtnBackMenu" },
            { "PackOpenScreen.BtnCardsAcceptGo", "BtnCardsAccept" },
            { "OnlineScreen.ButtonBack", "BtnBack" },
            { "StoreScreen.ButtonBack", "BtnBack" },
            { "RewardModalScreen.buttonContinue", "buttonContinuePressed" },
            { "ShareModalVIew.BtnShMain", "BtnShareMain" },
        };

        /// <summary>
        /// Game components the scene holds once, at the screen's field named here: every field of that
        /// type in the scene points at it.
        /// </summary>
        public static readonly Dictionary<string, string> SceneSharedObjects = new Dictionary<string, string>
        {
            { "CollectionBigCardGrid", "CollectionScreen.bigCardGrid" },
            { "CollectionInsideDeck", "CollectionScreen.collectionInsideDeck" },
        };

        /// <summary>
        /// Names of scene objects that the game's code finds by name ("Class.member" -> name): a field's
        /// object gets the name (named after a public handler, its control calls it); for a public
        /// handler, a button of that name calls it.
        /// </summary>
        public static readonly Dictionary<string, string> SceneObjectNames = new Dictionary<string, string>
        {
            { "CollectionFilters.BtnBack", "BtnBack" },
            { "CollectionFilters.factionSelector", "BtnFaction" },
            { "CollectionFilters.createCardButton", "BtnCrafting" },
            { "CollectionDecks.BtnAcceptBottomElement", "BtnAcceptBottomElement" },
            { "CollectionInsideDeck.BtnAcceptBottomElement", "BtnAcceptBottomElement" },
            { "CreateDeckInputNameScreen.deckNameInput", "OnValueChange" },
        };

        /// <summary>
        /// What the scene holds beyond blank placeholders: a field naming a screen points at the
        /// listed screen of that type, one naming a shared object at that object; the deck panel
        /// gets its card slots.
        /// </summary>
        private static void WireSceneData(GameObject scene, List<ScreenBase> screens)
        {
            Dictionary<string, Component> shared = new Dictionary<string, Component>();
            foreach (KeyValuePair<string, string> pair in SceneSharedObjects)
            {
                string[] path = pair.Value.Split('.');
                shared[pair.Key] = GetField<Component>(screens.First(s => s.GetType().Name == path[0]), path[1]);
            }
            foreach (MonoBehaviour component in scene.GetComponentsInChildren<MonoBehaviour>())
            {
                for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                            continue;
                        Component listed = typeof(ScreenBase).IsAssignableFrom(field.FieldType) ? screens.FirstOrDefault(s => field.FieldType.IsInstanceOfType(s)) : null;
                        if (listed != null || shared.TryGetValue(field.FieldType.Name, out listed))
                        {
                            if (field.GetValue(component) is Component placeholder && placeholder != listed)
                                Object.Destroy(placeholder.gameObject);
                            field.SetValue(component, listed);
                        }
                        else if (SceneButtons.TryGetValue(type.Name + "." + field.Name, out string handler) && component is ScreenBase screen)
                        {
                            if (field.GetValue(component) is Object placeholder)
                                Object.Destroy(placeholder is Component c ? c.gameObject : placeholder);
                            Type control = typeof(Selectable).IsAssignableFrom(field.FieldType) ? field.FieldType : typeof(Button);
                            NavigationItem item = AddSceneButton(screen, handler, control);
                            if (field.FieldType == typeof(GameObject))
                                item.gameObject.AddComponent<CanvasGroup>();   // the code may fade a button it holds as an object
                            field.SetValue(component, field.FieldType == typeof(GameObject) ? item.gameObject : field.FieldType == typeof(Transform) ? item.transform : (object)item.GetComponent<Selectable>());
                        }
                    }
                }
            }
            if (shared.TryGetValue("CollectionInsideDeck", out Component deckPanel))
                BuildDeckSlots((CollectionInsideDeck)deckPanel);
        }

        /// <summary>
        /// Scene data for a component made on a placeholder: the lists above get their objects, the
        /// named objects their names.
        /// </summary>
        private static void BuildSceneData(Component component)
        {
            // A blank screen made for a field while the scene's screens are listed: the listed one
            // replaces it, so it stays out of the scene.
            if (component is ScreenBase && listedScreen != null && component.gameObject != listedScreen)
                component.gameObject.SetActive(false);
            for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    string key = type.Name + "." + field.Name;
                    if (SceneListSizes.TryGetValue(key, out int count))
                        field.SetValue(component, SceneList(field.FieldType, field.Name, count, component.transform));
                    else if (SceneObjectNames.TryGetValue(key, out string name) && field.GetValue(component) is Object named)
                    {
                        GameObject go = named as GameObject ?? ((Component)named).gameObject;
                        go.name = name;
                        MethodInfo call = type.GetMethod(name);
                        if (call != null && call.GetParameters().Length == 0)
                            go.GetComponent<Button>().onClick.AddListener(() => call.Invoke(component, null));
                        else if (call != null)
                            go.GetComponent<InputField>().onEndEdit.AddListener(text => call.Invoke(component, new object[] { text }));
                    }
                    else if (SceneComponents.TryGetValue(key, out Type part) && field.GetValue(component) is Object holder)
                        (holder as GameObject ?? ((Component)holder).gameObject).AddComponent(part);
                    // A component made once the scene is built (on first use) gets its links too.
                    else if (field.GetValue(component) is ScreenBase blank && listedScreen == null && Object.FindObjectOfType<ScreensController>() is ScreensController scene
                        && GetField<List<ScreenBase>>(scene, "screensList") is List<ScreenBase> screens && screens.FirstOrDefault(s => field.FieldType.IsInstanceOfType(s)) is ScreenBase listed && listed != blank)
                    {
                        Object.Destroy(blank.gameObject);
                        field.SetValue(component, listed);
                    }
                }
                foreach (KeyValuePair<string, string> pair in SceneObjectNames.Where(p => p.Key.StartsWith(type.Name + ".")))
                {
                    MethodInfo handler = type.GetMethod(pair.Key.Substring(type.Name.Length + 1), Type.EmptyTypes);
                    if (handler == null)
                        continue;
                    GameObject button = GameObject.CreateSceneObject(pair.Value);
                    button.transform.SetParent(component.transform, false);
                    button.AddComponent<Button>().onClick.AddListener(() => handler.Invoke(component, null));
                }
            }
        }

        /// <summary>
        /// The deck panel's 32 card slots as the scene holds them: scrollView/Viewport/content, and
        /// in the content one parent per slot (tag LittleCardParent) holding its card and its count
        /// badge (tag LittleCardCount).
        /// </summary>
        private static void BuildDeckSlots(CollectionInsideDeck panel)
        {
            Transform content = GetField<Transform>(panel, "scrollViewContentParent");
            GameObject viewport = GameObject.CreateSceneObject("Viewport");
            viewport.transform.SetParent(GetField<Transform>(panel, "scrollView"), false);
            content.SetParent(viewport.transform, false);
            for (int i = 0; i < 32; i++)
            {
                GameObject slot = GameObject.CreateSceneObject("LittleCardParent" + i);
                slot.tag = "LittleCardParent";
                slot.transform.SetParent(content, false);
                GameObject card = GameObject.CreateSceneObject("LittleCard" + i);
                card.transform.SetParent(slot.transform, false);
                card.AddComponent<LittleCardView>();
                GameObject count = GameObject.CreateSceneObject("LittleCardCount" + i);
                count.tag = "LittleCardCount";
                count.transform.SetParent(slot.transform, false);
            }
        }

        private static object SceneList(Type listType, string name, int count, Transform parent)
        {
            Type element = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
            System.Collections.IList items = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            for (int i = 0; i < count; i++)
            {
                if (element != typeof(GameObject) && !typeof(Component).IsAssignableFrom(element))
                {
                    items.Add(Activator.CreateInstance(element, true));  // an asset (Sprite ...)
                    continue;
                }
                GameObject go = GameObject.CreateSceneObject(name + i);
                go.transform.SetParent(parent, false);
                items.Add(element == typeof(GameObject) ? go : element == typeof(Transform) ? go.transform : (object)go.AddComponent(element));
            }
            if (!listType.IsArray)
                return items;
            Array array = Array.CreateInstance(element, count);
            items.CopyTo(array, 0);
            return array;
        }

        public void RunFrames(float seconds)
        {
            EngineLoop.Run(seconds, FrameTime);
        }

        /// <summary>
        /// Runs frames, a little real time each, until the condition holds or the game time runs out.
        /// </summary>
        public bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            for (float t = 0; t < maxSeconds; t += FrameTime)
            {
                if (condition())
                    return true;
                System.Threading.Thread.Sleep(2);
                EngineLoop.Tick(FrameTime);
            }
            return condition();
        }

        /// <summary>
        /// A tap on the control named handler of the object named target: on a screen it goes through
        /// the screen's navigation to the handler of that name, elsewhere (or where the screen has a
        /// public method of that name) to the public method that the button's listener names, its
        /// parameters left empty (a pointer event); there value picks which of the active objects of
        /// that type, 0 the first made, or is the argument of a handler that takes one bool (a page
        /// button's next or previous). A button is clicked, a toggle flipped; a dropdown takes value
        /// as its option index and an input field takes value as its text. A control of the object
        /// named after the handler (SceneObjectNames; on a screen, for a public handler) takes the tap
        /// and the value. A control that is not interactable ignores the tap.
        /// </summary>
        public void Tap(string target, string handler, string value = null)
        {
            List<MonoBehaviour> found = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name == target || (b.name == target && b.GetType().GetMethod(handler) != null)).ToList();
            MonoBehaviour behaviour = found.FirstOrDefault();
            Selectable named = behaviour == null || (behaviour is ScreenBase && behaviour.GetType().GetMethod(handler) == null) ? null
                : behaviour.GetComponentsInChildren<Selectable>().FirstOrDefault(s => s.name == handler && s.transform.parent == behaviour.transform);
            MethodInfo direct = behaviour?.GetType().GetMethod(handler);
            bool argument = direct != null && direct.GetParameters().Length == 1 && direct.GetParameters()[0].ParameterType == typeof(bool) && value != null;
            if (value != null && behaviour != null && !(behaviour is ScreenBase) && named == null && !argument)
                behaviour = found.ElementAtOrDefault(int.Parse(value));
            if (behaviour == null)
                throw new ArgumentException("No active " + target);
            ScreenBase screen = behaviour as ScreenBase;
            NavigationItem item = screen == null ? null : GetField<List<NavigationItem>>(screen.navigation, "items").FirstOrDefault(i => i.name == handler);
            if (item == null && named == null && (screen == null || behaviour.GetType().GetMethod(handler) != null))
            {
                MethodInfo method = behaviour.GetType().GetMethod(handler) ?? throw new ArgumentException(target + " has no handler " + handler);
                method.Invoke(behaviour, argument ? new object[] { bool.Parse(value) } : new object[method.GetParameters().Length]);
                return;
            }
            if (item == null && named == null)
            {
                MethodInfo method = screen.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (method == null)
                    throw new ArgumentException(target + " has no handler " + handler);
                Type parameter = method.GetParameters().Length == 1 ? method.GetParameters()[0].ParameterType : null;
                Type control = parameter == typeof(bool) ? typeof(Toggle) : parameter == typeof(int) ? typeof(Dropdown)
                    : parameter == typeof(string) ? typeof(InputField) : typeof(Button);
                item = AddSceneButton(screen, handler, control);
                screen.navigation.Init();
            }
            Selectable selectable = item != null ? item.GetComponent<Selectable>() : named;
            if (!selectable.IsInteractable())
            {
                Console.WriteLine("host: " + target + " " + handler + " is not interactable");
                return;
            }
            if (selectable is Toggle toggle)
            {
                toggle.isOn = !toggle.isOn;
            }
            else if (selectable is Dropdown dropdown)
            {
                dropdown.value = int.Parse(value);
            }
            else if (selectable is InputField field)
            {
                field.text = value ?? "";
                field.onEndEdit.Invoke(field.text);
            }
            else if (selectable is TMPro.TMP_InputField tmpField)
            {
                tmpField.text = value ?? "";
                tmpField.onEndEdit.Invoke(tmpField.text);
            }
            else
            {
                ((Button)selectable).onClick.Invoke();
            }
        }

        /// <summary>
        /// A typed tap: "ScreenName HandlerName [value]", or an object's name (which may hold spaces)
        /// followed by its handler.
        /// </summary>
        public void TapLine(string[] parts)
        {
            if (Object.FindObjectsOfType<MonoBehaviour>().Any(b => b.GetType().Name == parts[0]))
                Tap(parts[0], parts[1], parts.Length > 2 ? string.Join(" ", parts, 2, parts.Length - 2) : null);
            else
                Tap(string.Join(" ", parts, 0, parts.Length - 1), parts[parts.Length - 1]);
        }

        /// <summary>
        /// The texts that the object named target shows: one line per active Text below it, after the
        /// name of the object holding it.
        /// </summary>
        public string Show(string target)
        {
            MonoBehaviour behaviour = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == target);
            if (behaviour == null)
                throw new ArgumentException("No active " + target);
            return string.Join(Environment.NewLine, behaviour.gameObject.GetComponentsInChildren<Text>()
                .Where(t => t.text != "").Select(t => target + " " + t.gameObject.name + ": " + t.text));
        }

        /// <summary>
        /// A control as Unity's UI menu makes it (an image, the control, a child text), made one of
        /// the screen's navigation items under the name of its handler.
        /// </summary>
        private static NavigationItem AddSceneButton(ScreenBase screen, string handler, Type control)
        {
            GameObject button = new GameObject(handler, typeof(RectTransform), typeof(Image), control);
            button.transform.SetParent(screen.transform, false);
            GameObject text = new GameObject("Text", typeof(RectTransform), typeof(Text));
            text.transform.SetParent(button.transform, false);
            NavigationItem item = button.AddComponent<UINavItemUGUI>();
            GetField<List<NavigationItem>>(screen.navigation, "items").Add(item);
            return item;
        }

        /// <summary>
        /// A tap on the active scene object of that name: pointer down, click and up go to its handlers.
        /// </summary>
        public void Click(string name)
        {
            GameObject go = SceneObject(name);
            PointerEventData data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = go } };
            go.GetComponent<IPointerDownHandler>()?.OnPointerDown(data);
            go.GetComponent<IPointerClickHandler>()?.OnPointerClick(data);
            go.GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
        }

        /// <summary>
        /// A sideways drag of the active scene object of that name, dropped over the object named target.
        /// </summary>
        public void Drag(string name, string target)
        {
            GameObject go = SceneObject(name);
            PointerEventData data = new PointerEventData(EventSystem.current) { delta = new Vector2(30f, 0f), pointerCurrentRaycast = new RaycastResult { gameObject = go } };
            go.GetComponent<IBeginDragHandler>()?.OnBeginDrag(data);
            data.pointerCurrentRaycast = new RaycastResult { gameObject = SceneObject(target) };
            go.GetComponent<IDragHandler>()?.OnDrag(data);
            go.GetComponent<IEndDragHandler>()?.OnEndDrag(data);
        }

        /// <summary>
        /// The finger moved onto a board card named by its id (or an object of that name), pressed
        /// there when press is set; it is lifted with Input's button up.
        /// </summary>
        public void Pointer(string name, bool press)
        {
            Input.mousePosition = BoardScene.PointAt(name);
            if (press)
                Input.SetMouseButtonDownForNextFrame(0);
        }

        private static GameObject SceneObject(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
                throw new ArgumentException("No active " + name);
            return go;
        }

        public static T GetField<T>(object target, string name)
        {
            return (T)FindField(target.GetType(), name).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            FindField(target.GetType(), name).SetValue(target, value);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }
    }
}
