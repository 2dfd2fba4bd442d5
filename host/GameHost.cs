using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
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
            SceneManager.sceneBuilder = BuildScene;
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
                screens.Add((ScreenBase)screen.AddComponent(type));
            }
            SetField(controller, "screensList", screens);
            foreach (ScreenBase screen in screens)
                WireSceneData(screen, screens);
        }

        /// <summary>
        /// Lists of scene objects that the game's code indexes, with the number of objects the
        /// scene gives each ("Class.field").
        /// </summary>
        public static readonly Dictionary<string, int> SceneListSizes = new Dictionary<string, int>
        {
            { "MissionsScreen.missionButtons", 3 },
            { "SelectDeckView.slot", 7 },
        };

        /// <summary>
        /// Components the scene's objects carry beyond blanks ("Class.field" -> component), wired
        /// as scene data in turn: the deck list's item prefab, the game-type dropdown's navigation item.
        /// </summary>
        public static readonly Dictionary<string, Type> SceneComponents = new Dictionary<string, Type>
        {
            { "SelectDeckScreen.itemPrefab", typeof(SelectDeckView) },
            { "SelectDeckScreen.typeOfGameDropdown", typeof(UINavItemUGUI) },
        };

        /// <summary>
        /// What the scene holds beyond blank placeholders: a field naming a screen points at the
        /// listed screen of that type, and the lists above get their objects.
        /// </summary>
        private static void WireSceneData(Component component, List<ScreenBase> screens)
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    ScreenBase listed = screens.FirstOrDefault(s => field.FieldType.IsInstanceOfType(s));
                    if (typeof(ScreenBase).IsAssignableFrom(field.FieldType) && listed != null)
                    {
                        if (field.GetValue(component) is ScreenBase placeholder && placeholder != listed)
                            Object.Destroy(placeholder.gameObject);
                        field.SetValue(component, listed);
                    }
                    else if (SceneListSizes.TryGetValue(type.Name + "." + field.Name, out int count))
                    {
                        field.SetValue(component, SceneList(field.FieldType, field.Name, count, component.transform));
                    }
                    else if (SceneComponents.TryGetValue(type.Name + "." + field.Name, out Type part) && field.GetValue(component) is Object holder)
                    {
                        WireSceneData((holder as GameObject ?? ((Component)holder).gameObject).AddComponent(part), screens);
                    }
                }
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
        /// the button's listener names, its parameters left empty (a pointer event); there value picks
        /// which of the active objects of that type, 0 the first made.
        /// </summary>
        public void Tap(string target, string handler, string value = null)
        {
            MonoBehaviour behaviour = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name == target).ElementAtOrDefault(value == null ? 0 : int.Parse(value));
            if (behaviour == null)
                throw new ArgumentException("No active " + target);
            ScreenBase screen = behaviour as ScreenBase;
            if (screen == null)
            {
                MethodInfo method = behaviour.GetType().GetMethod(handler);
                method.Invoke(behaviour, new object[method.GetParameters().Length]);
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
