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
            SceneManager.sceneBuilder = BuildScene;
            SceneManager.sceneDataBuilder = BuildSceneData;
            BuildLaunchScene();
        }

        public void Stop()
        {
            if (Server != null)
                Server.Stop();
            EngineLoop.Reset();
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
        }

        /// <summary>
        /// Lists of scene objects that the game's code indexes, with the number of objects the
        /// scene gives each ("Class.field").
        /// </summary>
        public static readonly Dictionary<string, int> SceneListSizes = new Dictionary<string, int>
        {
            { "MissionsScreen.missionButtons", 3 },
            { "CollectionBigCardGrid.cardsParent", 8 },
            { "CollectionBigCardGrid.BigCardCountText", 8 },
            { "CollectionDecks.deck", 0 },
            { "DeckBlockView.slot", 7 },
            { "CollectionInsideDeck.slot", 4 },
            { "CollectionFiltersScreen.slotToggle", 4 },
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
        /// object gets the name; for a public handler, a button of that name calls it.
        /// </summary>
        public static readonly Dictionary<string, string> SceneObjectNames = new Dictionary<string, string>
        {
            { "CollectionFilters.BtnBack", "BtnBack" },
            { "CollectionFilters.factionSelector", "BtnFaction" },
            { "CollectionFilters.createCardButton", "BtnCrafting" },
            { "CollectionDecks.BtnAcceptBottomElement", "BtnAcceptBottomElement" },
            { "CollectionInsideDeck.BtnAcceptBottomElement", "BtnAcceptBottomElement" },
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
                        if (listed == null && !shared.TryGetValue(field.FieldType.Name, out listed))
                            continue;
                        if (field.GetValue(component) is Component placeholder && placeholder != listed)
                            Object.Destroy(placeholder.gameObject);
                        field.SetValue(component, listed);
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
                        (named as GameObject ?? ((Component)named).gameObject).name = name;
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
        /// A tap on the button named handler of the object named target: on a screen it goes through
        /// the screen's navigation to the handler of that name, elsewhere to the public method that
        /// the button's listener names.
        /// </summary>
        public void Tap(string target, string handler)
        {
            MonoBehaviour behaviour = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == target || (b.name == target && b.GetType().GetMethod(handler) != null));
            if (behaviour == null)
                throw new ArgumentException("No active " + target);
            ScreenBase screen = behaviour as ScreenBase;
            if (screen == null)
            {
                behaviour.GetType().GetMethod(handler).Invoke(behaviour, null);
                return;
            }
            List<NavigationItem> items = GetField<List<NavigationItem>>(screen.navigation, "items");
            NavigationItem item = items.FirstOrDefault(i => i.name == handler);
            if (item == null)
            {
                GameObject button = new GameObject(handler, typeof(RectTransform));
                button.transform.SetParent(screen.transform, false);
                button.AddComponent<Button>();
                item = button.AddComponent<UINavItemUGUI>();
                items.Add(item);
                screen.navigation.Init();
            }
            item.GetComponent<Button>().onClick.Invoke();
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
