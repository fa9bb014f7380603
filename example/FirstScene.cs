// The start's scene data: builds, as the engine would load them, the objects of the first scene
// (GlobalObjectsController with its global objects prefab, and the home page). Scenes and prefabs
// are engine data, so they are made here in code and registered with the engine stand-in.
using System;
using System.Reflection;
using Assets.Scripts.Console;
using Assets.Scripts.Framework;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CAcid.Example
{
    public static class FirstScene
    {
        /// <summary>
        /// The same name registers the builder and loads the scene, so the two must match.
        /// </summary>
        public const string HomeScene = "HomeScene";

        /// <summary>Registers the first scene and loads it, as the engine does at launch.</summary>
        public static void Load()
        {
            // The builder is registered before LoadScene asks for the scene by name, and one
            // engine step follows the load.
            EngineHost.RegisterScene(HomeScene, BuildHomeScene);
            SceneManager.LoadScene(HomeScene);
            EngineHost.Step();
        }

        static void BuildHomeScene()
        {
            var controller = new GameObject("GlobalObjectsController").AddComponent<GlobalObjectsController>();
            // When GlobalObjectsController.isExist is already true, no global objects prefab is
            // built or registered, and globalObjects stays unset on this controller.
            if (!GlobalObjectsController.isExist)
            {
                controller.globalObjects = GlobalObjectsPrefab();
            }
            // A null parent leaves the home panel at the scene root.
            var home = Ui("HomeUIPanel", null);
            home.AddComponent<Animator>();
            home.AddComponent<HomeUIPanel>();
        }

        /// <summary>The global objects prefab that GlobalObjectsController instantiates once.</summary>
        static GameObject GlobalObjectsPrefab()
        {
            // Every child below is built under an inactive root, and the whole tree is registered
            // as one prefab at the end.
            var root = Prefab("GlobalObjects");
            Node("AudioManager", root.transform).AddComponent<AudioManager>();
            Node("EventSystem", root.transform).AddComponent<EventSystem>();

            var canvas = Ui("GlobalCanvas", root.transform);
            canvas.AddComponent<Canvas>();

            var switcher = Ui("SceneSwitcher", canvas.transform).AddComponent<SceneSwitcher>();
            // The switcher's fields are wired to children made under its own transform.
            switcher.background = Mask(switcher.transform);
            switcher.loadingIcon = Ui("LoadingIcon", switcher.transform);
            switcher.loadingLabel = Label("LoadingLabel", switcher.transform);

            var tip = Ui("TipDisplay", canvas.transform);
            // The CanvasGroup is added before TipDisplay, whose Awake looks it up with
            // GetComponent.
            tip.AddComponent<CanvasGroup>();
            tip.AddComponent<TipDisplay>().tipLabel = Label("TipLabel", tip.transform);

            Node("L10NManager", root.transform).AddComponent<L10NManager>().defaultFont = new Font("Arial");
            BuildSettingsPanel(canvas.transform);
            var fps = Label("FPSDisplay", canvas.transform);
            // With raycastTarget off, the FPS label does not catch pointer events meant for the UI
            // below it.
            fps.raycastTarget = false;
            fps.gameObject.AddComponent<FPSDisplay>();

            var repertory = Node("PrefabRepertory", root.transform).AddComponent<PrefabRepertory>();
            repertory.globalUIRoot = Ui("GlobalUIRoot", canvas.transform).transform;
            // The hint box gets only an OK button, while the confirm box also gets a cancel
            // button.
            repertory.hintMessageBox = MessageBoxPrefab("HintMessageBox", false);
            repertory.confirmMessageBox = MessageBoxPrefab("ConfirmMessageBox", true);
            repertory.inputBox = InputBoxPrefab();
            repertory.inputFieldPrefab = InputFieldPrefab("InputField", false);
            repertory.titledInputFieldPrefab = InputFieldPrefab("TitledInputField", true);

            // Each pool's node name and poolName are the same string, for example FlyingProps.
            foreach (var poolName in new[] { "FlyingProps", "SpriteGrids", "Effect" })
            {
                Node(poolName, root.transform).AddComponent<SpawnPool>().poolName = poolName;
            }

            var services = Node("Services", root.transform);
            services.AddComponent<SteamConnector>();
            services.AddComponent<PlayTimeRecorder>();
            var framework = Node("GameFramework", root.transform);
            framework.AddComponent<ConsoleWindow>();
            framework.AddComponent<GameFramework>();
            // Registered under the key Prefabs/GlobalObjects.
            return Register(root);
        }

        static GameObject MessageBoxPrefab(string name, bool withCancel)
        {
            var root = Prefab(name);
            BuildMessageBox(root.AddComponent<MessageBox>(), withCancel);
            return Register(root);
        }

        static GameObject InputBoxPrefab()
        {
            var root = Prefab("InputBox");
            var box = root.AddComponent<InputBox>();
            BuildMessageBox(box, true);
            // Find("Window") depends on BuildMessageBox having created the Window child just
            // above. Without it, Find returns null and the input field root would have no parent.
            Ui("InputFieldRoot", root.transform.Find("Window")).AddComponent<GridLayoutGroup>();
            return Register(root);
        }

        static void BuildMessageBox(MessageBox box, bool withCancel)
        {
            // The mask is created first and the Window second, so both sit under the box with the
            // mask before the window.
            box.fullScreenMask = Mask(box.transform);
            var window = Ui("Window", box.transform);
            window.AddComponent<CanvasGroup>();
            box.titleLabel = Label("TitleLabel", window.transform);
            box.contentLabel = Label("ContentLabel", window.transform);
            box.okButton = Ui("OkButton", window.transform).AddComponent<Button>();
            if (withCancel)
            {
                box.cancelButton = Ui("CancelButton", window.transform).AddComponent<Button>();
            }
        }

        static GameObject InputFieldPrefab(string name, bool titled)
        {
            var root = Prefab(name);
            root.AddComponent<InputField>().placeholder = Label("Placeholder", root.transform);
            if (titled)
            {
                // The title label is only created, not assigned; it can be reached by its name
                // TitleLabel.
                Label("TitleLabel", root.transform);
            }
            return Register(root);
        }

        // The settings panel: every control it names, each with its name and value labels. Its Start
        // applies the saved settings (language, volumes, keys) at launch.
        static void BuildSettingsPanel(Transform parent)
        {
            var panel = Ui("SettingsPanel", parent).AddComponent<SettingsPanel>();
            // Each control becomes a UI child of the panel with NameLabel and ValueLabel children
            // that ignore raycasts, and then receives a component of the requested type.
            Component Add(Type type, string name)
            {
                var go = Ui(name, panel.transform);
                Label("NameLabel", go.transform).raycastTarget = false;
                Label("ValueLabel", go.transform).raycastTarget = false;
                return go.AddComponent(type);
            }
            panel.background = (CanvasGroup)Add(typeof(CanvasGroup), "Background");
            panel.background.gameObject.AddComponent<Image>();
            panel.window = Add(typeof(CanvasGroup), "Window").transform;
            // Reflection fills each public instance field declared on SettingsPanel itself with a
            // new control of that field's type, named after the field. A field whose type is not a
            // component would make AddComponent fail.
            foreach (var field in typeof(SettingsPanel).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var control = Add(field.FieldType, field.Name);
                field.SetValue(panel, control);
                // Sliders get a maximum of 100, so a volume runs from the default minimum 0 to
                // 100.
                if (control is Slider slider) slider.maxValue = 100;
                // The dropdown shows its caption in the ValueLabel that Add created for this
                // control.
                if (control is Dropdown dropdown) dropdown.captionText = control.transform.Find("ValueLabel").GetComponent<Text>();
            }
        }

        static FullScreenMask Mask(Transform parent)
        {
            var mask = Ui("FullScreenMask", parent);
            mask.AddComponent<CanvasGroup>();
            mask.AddComponent<Image>();
            return mask.AddComponent<FullScreenMask>();
        }

        static Text Label(string name, Transform parent)
        {
            return Ui(name, parent).AddComponent<Text>();
        }

        static GameObject Node(string name, Transform parent)
        {
            var go = new GameObject(name);
            // Passing false keeps the child's local position, rotation and scale instead of its
            // world ones.
            go.transform.SetParent(parent, false);
            return go;
        }

        static GameObject Ui(string name, Transform parent)
        {
            // UI nodes get a RectTransform at creation, unlike plain nodes made by Node.
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        // A prefab is built inactive and then handed to the engine, as its asset database would hold it.
        static GameObject Prefab(string name)
        {
            var go = Ui(name, null);
            // Built inactive, so the prefab's components stay off while it sits in the registry.
            go.SetActive(false);
            return go;
        }

        static GameObject Register(GameObject prefab)
        {
            // The key is Prefabs/ followed by the object name, for example Prefabs/HintMessageBox.
            EngineHost.RegisterPrefab("Prefabs/" + prefab.name, prefab);
            return prefab;
        }
    }
}
