using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CAcid.Tests
{
    public class EditorTests
    {
        // ---- the editor scene and component prefabs (engine data) ----

        static void Set(object target, string field, object value)
        {
            // Looks the field up by name among public and non-public instance fields, so private
            // serialized fields such as m_BoxCollider can be wired the way the inspector would. A
            // misspelled name makes GetField return null, and SetValue then throws
            // NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        static GameObject Node(string name, Transform parent, params System.Type[] components)
        {
            var go = new GameObject(name);
            // Passing worldPositionStays false keeps the child's local transform at its defaults
            // under the parent. A null parent leaves the object at the scene root, as for the
            // cameras and controllers below.
            go.transform.SetParent(parent, false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        static Sprite Tile(string name)
        {
            // Each tile gets its own 8 x 8 texture named after it, for example "1_m4". Tests can
            // then tell tiles apart by reference with Assert.Same.
            return Sprite.Create(new Texture2D(8, 8) { name = name }, new Rect(0, 0, 8, 8), Vector2.zero);
        }

        static TerrainInfo Terrain(int index, int layer)
        {
            var info = new TerrainInfo { terrainIndex = index, layer = layer, effect = TerrainEffect.None };
            // Fills the 3 x 3 main grid row by row, so i = 5 goes to [1, 2] and is named index +
            // "_m5". This relies on a new TerrainInfo already holding its terrainSprite arrays,
            // since only their slots are assigned here.
            for (int i = 0; i < 9; i++) info.terrainSprite.mainSprites[i / 3, i % 3] = Tile(index + "_m" + i);
            for (int i = 0; i < 4; i++) info.terrainSprite.cornerSprites[i] = Tile(index + "_c" + i);
            return info;
        }

        static GameObject Prefab(string path, string name, params System.Type[] components)
        {
            // The template is kept inactive so it does not run as a scene object. Every prefab
            // gets a SpriteRenderer ahead of the listed components. RegisterPrefab ties it to the
            // path that Resources.Load later finds it by.
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<SpriteRenderer>();
            foreach (var c in components) go.AddComponent(c);
            EngineHost.RegisterPrefab(path, go);
            return go;
        }

        static GameObject UiPrefab(string name)
        {
            // active itself under an inactive holder, as an asset: copies come out active
            var holder = new GameObject("UiPrefab");
            holder.SetActive(false);
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(holder.transform, false);
            return go;
        }

        /// <summary>
        /// Number of ComponentInfoList rows registered by the last RegisterPrefabs call. It is
        /// reset to 0 there, and the palette test compares the palette size against it.
        /// </summary>
        static int tableRows;

        static void RegisterPrefabs()
        {
            Prefab("GroundGrid", "GroundGrid", typeof(GroundGrid));
            // Two BoxCollider2D in GetComponents order: the first becomes m_BoxCollider and the
            // second m_ExBoxCollider.
            var terrain = Prefab("TerrainGrid", "TerrainGrid", typeof(BoxCollider2D), typeof(BoxCollider2D));
            var subs = Node("SubGrids", terrain.transform);
            // Nine SpriteRenderer children, one for each of the nine main sprites a terrain
            // carries.
            for (int i = 0; i < 9; i++) Node("Sub" + i, subs.transform, typeof(SpriteRenderer));
            // The object is inactive, so wiring the grid's fields after AddComponent still happens
            // before any copy of it runs.
            var grid = terrain.AddComponent<TerrainGrid>();
            var boxes = terrain.GetComponents<BoxCollider2D>();
            Set(grid, "m_SubGridGroup", subs.transform);
            Set(grid, "m_Shadow", Node("Shadow", terrain.transform));
            Set(grid, "m_BoxCollider", boxes[0]);
            Set(grid, "m_ExBoxCollider", boxes[1]);
            tableRows = 0;
            // Each table row becomes a prefab. Column 2 is the name, used both as the asset name
            // and as the game type added as a script. Column 4 picks the folder: true gives
            // "Prefabs/Components/Adornments/" + name, false gives "Prefabs/Components/" + name.
            var rows = SqliteConnector.DBGameConfig.ReadFullTable("ComponentInfoList");
            while (rows.Read())
            {
                string name = rows.GetString(2);
                var path = (rows.GetBoolean(4) ? "Prefabs/Components/Adornments/" : "Prefabs/Components/") + name;
                var go = Prefab(path, name, typeof(BoxCollider2D), typeof(Animator), typeof(ActionGroup), typeof(MapCreater).Assembly.GetType(name));
                // Every component prefab gets a child tagged RuntimeCollider. The test-run test
                // finds it by name and expects its collider to be enabled while the map runs.
                Node("RuntimeCollider", go.transform, typeof(BoxCollider2D)).tag = "RuntimeCollider";
                if (name == "StartPoint") go.tag = "StartPoint";
                tableRows++;
            }
        }

        /// <summary>The map editor scene: camera, map, pickers and panels, with a 6 x 6 map made.</summary>
        static MapCreater Editor()
        {
            // The game is started and switched to map editing before any scene object exists.
            // Objects created below therefore see MapEditing from the start.
            Game.Start();
            GameConfig.gameMode = GameMode.MapEditing;
            RegisterPrefabs();
            var ui = new GameObject("ScreenUI", typeof(RectTransform));
            ui.AddComponent<Animator>();
            var cam = Node("Main Camera", null, typeof(Camera), typeof(GLGridCreator), typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration),
                typeof(UnityStandardAssets.ImageEffects.ColorCorrectionCurves));
            // Camera.main finds the camera by the MainCamera tag, and the tests' screen-to-world
            // conversions go through it.
            cam.tag = "MainCamera";
            cam.AddComponent<GameCamera>();
            cam.GetComponent<GLGridCreator>().enabled = false;
            Node("MiniMapCamera", null, typeof(Camera)).tag = "MiniMapCamera";
            Node("MiniMap", null, typeof(MiniMapController));

            var cursor = Node("Cursor", ui.transform).AddComponent<CursorController>();
            Set(cursor, "m_BlockCursor", Node("BlockCursor", ui.transform).AddComponent<Image>());
            Set(cursor, "m_PosCursorAnimator", Node("PosCursor", null, typeof(Animator)).GetComponent<Animator>());

            var pickerNode = Node("TerrainPicker", ui.transform);
            // The picker node stays inactive while its fields are set and is switched on only once
            // they are wired. The hint text and the map object below follow the same pattern.
            pickerNode.SetActive(false);
            var picker = pickerNode.AddComponent<TerrainPicker>();
            // Four terrain entries: 0 and 1 on layer 0, 2 on layer 1, 3 on layer 2. Entry 3
            // doubles as the slow terrain, and index 5 is the ground terrain outside the list. The
            // painting test relies on entry 2 being on layer 1: it expects entry 2 in
            // allTerrainGrids_1 rather than allTerrainGrids.
            Set(picker, "m_AllTerrains", new[] { Terrain(0, 0), Terrain(1, 0), Terrain(2, 1), Terrain(3, 2) });
            Set(picker, "m_GroundTerrain", Terrain(5, 0));
            Set(picker, "m_SlowTerrain", Terrain(3, 2));

            // One toggle prefab serves both pickers. Tests reach its copies by index through
            // GetComponentsInChildren<Toggle>(true).
            var toggleItem = UiPrefab("ToggleItem");
            toggleItem.AddComponent<Toggle>();
            var item = toggleItem.AddComponent<ToggleItemBase>();
            item.iconImage = Node("Icon", toggleItem.transform).AddComponent<Image>();
            item.nameLabel = Node("Name", toggleItem.transform).AddComponent<Text>();
            picker.toggleItemPrefab = toggleItem;
            Set(picker, "m_ContentTran", Node("Content", picker.transform).transform);
            Set(picker, "m_ToggleGroup", picker.gameObject.AddComponent<ToggleGroup>());
            pickerNode.SetActive(true);
            var components = Node("ComponentPicker", ui.transform).AddComponent<ComponentPicker>();
            components.toggleItemPrefab = toggleItem;
            Set(components, "m_ContentTran", Node("Content", components.transform).transform);
            Set(components, "m_ToggleGroup", components.gameObject.AddComponent<ToggleGroup>());
            components.adornmentScrollView = Node("Adornments", components.transform).AddComponent<ScrollRect>();
            components.adornmentScrollView.content = Node("AdornmentContent", components.transform).AddComponent<RectTransform>();

            var editPanel = Node("ComponentEditPanel", ui.transform);
            // RotatingClockwise is the panel's first Button child. The placing test clicks it
            // through GetComponentInChildren<Button>.
            Node("RotatingClockwise", editPanel.transform, typeof(Image), typeof(Button));
            editPanel.AddComponent<ComponentEditPanel>();
            Node("RectSelector", ui.transform).AddComponent<RectSelector>();
            Node("MenuBar", ui.transform).AddComponent<MenuBarController>().mapGridSizeLabel = Node("Size", ui.transform).AddComponent<Text>();
            Node("TempObjPool", null).AddComponent<TempObjPool>();
            Node("ActionGroupController", null).AddComponent<ActionGroupController>();

            var rep = PrefabRepertory.instance;
            // The custom control prefabs go on the shared PrefabRepertory instance, not into the
            // scene. Sliders get NameLabel and ValueLabel texts, while the toggle gets only a
            // NameLabel.
            rep.customUIController = UiPrefab("CustomUIController");
            rep.customUIController.AddComponent<CustomUIController>();
            rep.customSlider = UiPrefab("CustomSlider");
            Node("NameLabel", rep.customSlider.transform, typeof(Text));
            Node("ValueLabel", rep.customSlider.transform, typeof(Text));
            rep.customSlider.AddComponent<CustomSlider>();
            rep.customToggle = UiPrefab("CustomToggle");
            Node("NameLabel", rep.customToggle.transform, typeof(Text));
            rep.customToggle.AddComponent<CustomToggle>();

            Node("DebugPanel", ui.transform, typeof(RectTransform), typeof(DebugPanel));
            var selector = Node("CharacterSelector", ui.transform, typeof(RectTransform)).AddComponent<CharacterSelector>();
            selector.background = Node("Background", selector.transform, typeof(RectTransform), typeof(Image)).AddComponent<CanvasGroup>();
            selector.window = Node("Window", selector.transform, typeof(RectTransform)).transform;
            Node("Input", null, typeof(PlayerActionInputManager), typeof(StoryEventController));

            Node("PlotManager", null, typeof(PlotManager));
            var hint = Node("HintText", ui.transform, typeof(RectTransform), typeof(Image));
            hint.SetActive(false);
            hint.AddComponent<HintTextUI>().textComponent = Node("Text", hint.transform).AddComponent<Text>();
            hint.SetActive(true);
            var groups = Node("ActionGroupEditPanel", ui.transform).AddComponent<ActionGroupEditPanel>();
            groups.window = Node("Window", groups.transform);
            groups.switchToggle = Node("Switch", groups.transform).AddComponent<Toggle>();
            groups.switchToggle.isOn = true;
            groups.PlotDropdown = Node("Plot", groups.transform).AddComponent<PlotsIdDropDown>();
            groups.BCUIndexDropdown = Node("BCU", groups.transform).AddComponent<Dropdown>();
            groups.BCUIndexDropdown.AddOptions(new System.Collections.Generic.List<string> { "1", "2", "3", "4", "5" });
            groups.EventDropDown = Node("Event", groups.transform).AddComponent<ActionEventDropDown>();
            groups.ActionListDropdown = Node("ActionList", groups.transform).AddComponent<Dropdown>();
            // The six buttons are set by field name. GetField(string) searches public fields only,
            // so each name must match a public field of ActionGroupEditPanel exactly, or SetValue
            // is called on null.
            foreach (var b in new[] { "AddActionButton", "RemoveActionButton", "SaveButton", "TestButton", "UpMoveButton", "DownMoveButton" })
                typeof(ActionGroupEditPanel).GetField(b).SetValue(groups, Node(b, groups.transform).AddComponent<Button>());
            groups.ContentTransform = Node("Content", groups.window.transform, typeof(ToggleGroup)).transform;
            // WaitModel is the only action item prefab: a Toggle, a Describe text and a
            // ParameterSet holding the Time and ShowTimer inputs. The action group panel test
            // edits the Time InputField after finding it under the panel content.
            var wait = UiPrefab("WaitModel");
            wait.AddComponent<Toggle>();
            Node("Describe", wait.transform, typeof(Text));
            var parameters = Node("ParameterSet", wait.transform);
            Node("Time", parameters.transform, typeof(InputField));
            Node("ShowTimer", parameters.transform, typeof(Toggle));
            wait.AddComponent<EditorWaitActionModel>().Describe = "等待";
            groups.ActionItemPrefabs = new[] { wait };

            var map = new GameObject("MapCreater");
            // The map stays inactive until its children, its 6 x 6 size and m_MapBorder are set.
            // Activating it starts MapCreater, and 30 stepped frames give its start-up time to run
            // before a test acts.
            map.SetActive(false);
            Node("ComponentLayer", map.transform, typeof(SpriteRendererGroup));
            Node("HelperLayer", map.transform);
            var creater = map.AddComponent<MapCreater>();
            creater.mapGridSize = new Size(6, 6);
            var border = Node("MapBorder", map.transform);
            for (int i = 0; i < 4; i++) border.AddComponent<BoxCollider2D>();
            Set(creater, "m_MapBorder", border);
            map.SetActive(true);
            EngineHost.StepFrames(30);
            return creater;
        }

        // ---- one test per job ----

        [Fact]
        public void J23PaletteListsTheTableStartPointFirst()
        {
            Editor();
            var picker = ComponentPicker.instance;

            // Every registered table row is expected in the palette. The first toggle is expected
            // to select StartPoint whatever its table position.
            Assert.Equal(tableRows, picker.allComponentInfos.Count);
            Assert.Equal("StartPoint", picker.startPointPrefab.name);
            var toggle = picker.GetComponentsInChildren<Toggle>(true)[0];
            toggle.isOn = true;
            Assert.True(picker.hasCompPicked);
            Assert.Equal("StartPoint", picker.currentComponent.name);
        }

        static void Click(Vector3 screen)
        {
            // Press and release land on separate frames, so the game sees a frame with the button
            // down and then one with it up. The mouse stays at the given screen point afterwards.
            EngineHost.mousePosition = screen;
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            EngineHost.SetMouseButton(0, false);
            EngineHost.Step();
        }

        static void Press(KeyCode key)
        {
            // The key is down for one stepped frame and up for the next.
            EngineHost.SetKey(key, true);
            EngineHost.Step();
            EngineHost.SetKey(key, false);
            EngineHost.Step();
        }

        static ComponentBase Place(MapCreater map, string name, Vector3 screen)
        {
            // Switches to the component layer and ticks the toggle at the entry's index in
            // allComponentInfos, relying on the toggles being in that order. It then clicks once,
            // presses Escape and returns the last placed component. An unknown name gives index
            // -1, and the toggle lookup then throws.
            MenuBarController.instance.SetCurrentLayer((int)MapLayer.ComponentLayer);
            int index = ComponentPicker.instance.allComponentInfos.FindIndex(i => i.componentPrefab.name == name);
            ComponentPicker.instance.GetComponentsInChildren<Toggle>(true)[index].isOn = true;
            Click(screen);
            Press(KeyCode.Escape);
            return map.allPlacedComponents.Last();
        }

        [Fact]
        public void J24PlaceSelectMoveRotateAndDeleteAComponent()
        {
            var map = Editor();
            var sign = Place(map, "RoadSign", new Vector3(400, 300));
            Assert.Equal("RoadSign", sign.name);
            // Only x and y are compared, because ScreenToWorldPoint also yields a z that can
            // differ from the sign's.
            Assert.Equal((Vector2)Camera.main.ScreenToWorldPoint(new Vector3(400, 300)), (Vector2)sign.transform.position);

            // SendMessage calls the mouse handlers directly, with no hit test through colliders.
            sign.SendMessage("OnMouseDown");
            Assert.Same(sign, ComponentPicker.instance.currentSelectedComponent);
            Assert.Same(sign, ComponentEditPanel.instance.currentEditComponent);
            EngineHost.mousePosition = new Vector3(500, 300);
            // The drag should move the sign to the mouse, now 100 pixels further right.
            sign.SendMessage("OnMouseDrag");
            Assert.Equal((Vector2)Camera.main.ScreenToWorldPoint(new Vector3(500, 300)), (Vector2)sign.transform.position);
            ComponentEditPanel.instance.GetComponentInChildren<Button>().onClick.Invoke();
            // One click of the rotate button is expected to leave the sign facing Right.
            Assert.Equal(Direction.Right, sign.facingDirection);

            // The ID is read before deleting so that FindComponentByID can then show the map no
            // longer knows it.
            int id = sign.GetComponentID();
            Press(KeyCode.Delete);
            Assert.DoesNotContain(sign, map.allPlacedComponents);
            Assert.Null(map.FindComponentByID(id));
        }

        [Fact]
        public void J26EditingARoadSignsSizeWithItsSliderIsSavedAndRestored()
        {
            var map = Editor();
            var sign = (RoadSign)Place(map, "RoadSign", new Vector3(400, 300));
            sign.SendMessage("OnMouseDown");
            var slider = sign.customUiController.GetComponentInChildren<CustomSlider>();
            Assert.Equal("体积", slider.sliderName);

            slider.value = 2.54f;
            // Setting 2.54 on the slider is expected to give a Size of 2.5, so the value is
            // snapped rather than stored as is.
            Assert.Equal(2.5f, sign.Size);
            var json = sign.WriteToJsonData();
            // The copy is configured from JSON text, a full serialize-and-parse round trip. It
            // must end up with the same size, ID and position.
            var copy = Object.Instantiate(sign.gameObject).GetComponent<RoadSign>();
            copy.ConfigWithJsonData(JsonMapper.ToObject(json.ToJson()));
            Assert.Equal(2.5f, copy.Size);
            Assert.Equal(sign.GetComponentID(), copy.GetComponentID());
            Assert.Equal(sign.transform.position, copy.transform.position);

            var turret = (NewLaserTurret)Place(map, "NewLaserTurret", new Vector3(500, 300));
            // The prefab has no laser renderer of its own, so m_Laser is pointed at the turret's
            // SpriteRenderer before laserLength is set. The length is then compared to 3 decimal
            // places.
            Set(turret, "m_Laser", turret.GetComponent<SpriteRenderer>());
            turret.laserLength = 3f;
            turret.ConfigWithJsonData(JsonMapper.ToObject(turret.WriteToJsonData().ToJson()));
            Assert.Equal(3f, turret.laserLength, 3);

            // the rotating laser's sliders each have a place of their own
            var rotating = Place(map, "RotateLaserRobot", new Vector3(600, 300));
            rotating.SendMessage("OnMouseDown");
            Assert.Equal(3, rotating.customUiController.GetComponentsInChildren<CustomSlider>().Select(s => s.transform.localPosition).Distinct().Count());

            // unticking a trigger zone's link lets its target go
            Node("Line", Resources.Load<GameObject>("Prefabs/Components/TriggerZone").transform, typeof(LineRenderer));
            // The placed zone is a copy of the TriggerZone prefab that was just given a Line child
            // with a LineRenderer.
            var zone = (TriggerZone)Place(map, "TriggerZone", new Vector3(600, 200));
            zone.SendMessage("OnMouseDown");
            // Target selection is on only around OnFinishSelectTarget. Afterwards the sign's
            // private m_TriggerZones list, read through Game.Field, is expected to be empty.
            zone.startChooseTarget = true;
            zone.OnFinishSelectTarget(sign);
            zone.startChooseTarget = false;
            Assert.Empty((System.Collections.Generic.List<TriggerZone>)Game.Field(sign, "m_TriggerZones").GetValue(sign));


            var prefab = Resources.Load<GameObject>("Prefabs/Components/BoomRobot").GetComponent<BoomRobot>();
            // The BoomRobot prefab gets its watch and damage-range line renderers before it is
            // placed, so the placed copy has both.
            prefab.watchLineRenderer = Node("Watch", prefab.transform, typeof(LineRenderer), typeof(CircleCollider2D), typeof(CollisionChecker2D)).GetComponent<LineRenderer>();
            prefab.damRangeLineRenderer = Node("Damage", prefab.transform, typeof(LineRenderer), typeof(CircleCollider2D)).GetComponent<LineRenderer>();
            var boom = (BoomRobot)Place(map, "BoomRobot", new Vector3(500, 200));
            boom.canRespawn = false;
            var boomCopy = Object.Instantiate(boom.gameObject).GetComponent<BoomRobot>();
            // canRespawn false is expected to survive the JSON round trip onto the copy.
            boomCopy.ConfigWithJsonData(JsonMapper.ToObject(boom.WriteToJsonData().ToJson()));
            Assert.False(boomCopy.canRespawn);

            var trap = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Components/PatrolTrap")).GetComponent<PatrolTrap>();
            // trapCopy is made before StartDelay changes, so the value 2 can reach it only through
            // the JSON. This trap is never placed on the map.
            var trapCopy = Object.Instantiate(trap.gameObject).GetComponent<PatrolTrap>();
            trap.StartDelay = 2f;
            trapCopy.ConfigWithJsonData(JsonMapper.ToObject(trap.WriteToJsonData().ToJson()));
            Assert.Equal(2f, trapCopy.StartDelay);

        }

        static Vector3 ScreenOf(Component c)
        {
            // Converts a component's world position to the screen point a Click needs, for example
            // the centre of a terrain cell.
            return Camera.main.WorldToScreenPoint(c.transform.position);
        }

        static TerrainGrid Paint(MapCreater map, int terrain, int x, int y)
        {
            // Switches to the terrain layer, ticks the toggle at the terrain entry's index, and
            // clicks cell [x, y] of allTerrainGrids. It returns that layer-0 cell even when the
            // entry paints into another layer.
            MenuBarController.instance.SetCurrentLayer((int)MapLayer.TerrainLayer);
            TerrainPicker.instance.GetComponentsInChildren<Toggle>(true)[terrain].isOn = true;
            Click(ScreenOf(map.allTerrainGrids[x, y]));
            return map.allTerrainGrids[x, y];
        }

        [Fact]
        public void J25PaintingTerrainSetsTheCellAndLayerOne()
        {
            var map = Editor();
            var cell = Paint(map, 1, 2, 2);
            Assert.Equal(1, cell.terrainIndex);
            Assert.True(cell.isShow);
            // A lone painted cell is expected to show centre tile [1, 1] in its middle sub grid.
            Assert.Same(TerrainPicker.allTerrains[1].terrainSprite.mainSprites[1, 1], cell.subGrids[1, 1].sprite);

            Paint(map, 2, 3, 3);
            // Entry 2 lies on layer 1, so it lands in allTerrainGrids_1 while the layer-0 cell
            // keeps index 0.
            Assert.Equal(2, map.allTerrainGrids_1[3, 3].terrainIndex);
            Assert.Equal(0, map.allTerrainGrids[3, 3].terrainIndex);

            MenuBarController.instance.SetTerrainFillMode((int)TerrainFillMode.FloodFill);
            Paint(map, 1, 4, 1);
            // In flood-fill mode one click on [4, 1] is expected to spread index 1 to 16 cells.
            // That is the 4 x 4 inside of the 6 x 6 map: 36 cells minus 20 on the edge.
            Assert.Equal(16, map.allTerrainGrids.Cast<TerrainGrid>().Count(g => g.terrainIndex == 1)); // all inside the edge

            var errors = new System.Collections.Generic.List<string>();
            // Exceptions are caught by watching logged messages, since the engine logs them
            // instead of throwing. The handler is removed right after the click so this static
            // event does not keep collecting for later tests.
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += log;
            Click(Camera.main.WorldToScreenPoint(map.allTerrainGrids[2, 5].transform.position + Vector3.right * MapCreater.UNIT_LENGTH)); // past the right edge
            Application.logMessageReceived -= log;
            Assert.Empty(errors);
        }

        [Fact]
        public void TerrainAutotilesAgainstItsNeighbours()
        {
            var map = Editor();
            var main = TerrainPicker.allTerrains[1].terrainSprite.mainSprites;
            var left = Paint(map, 1, 2, 2);
            // A lone cell at [2, 2] uses main tile [0, 2] in its sub grid [0, 2].
            Assert.Same(main[0, 2], left.subGrids[0, 2].sprite);

            var right = Paint(map, 1, 2, 3);
            // Once [2, 3] is painted next to it, the sub grids on the shared side, [0, 2] of the
            // first cell and [0, 0] of the second, are both expected to switch to main tile [0,
            // 1].
            Assert.Same(main[0, 1], left.subGrids[0, 2].sprite);
            Assert.Same(main[0, 1], right.subGrids[0, 0].sprite);
        }

        static string SaveAs(MapCreater map, string name)
        {
            // Starts a save, types the name into the InputBox's first field, confirms, and steps a
            // second of frames for the write. It returns MAP_FILE_PATH + name + ".ewmap". It needs
            // a StartPoint on the map: without one no InputBox opens, box is null and the next
            // line throws.
            map.SaveMap2JsonFile();
            var box = Object.FindObjectOfType<InputBox>();
            box.inputFields[0].text = name;
            box.okButton.onClick.Invoke();
            EngineHost.StepSeconds(1);
            return CommonTools.MAP_FILE_PATH + name + ".ewmap";
        }

        [Fact]
        public void J27MapFileRoundTripKeepsComponentsTerrainAndActionGroups()
        {
            var map = Editor();
            var start = Place(map, "StartPoint", new Vector3(300, 300));
            var sign = (RoadSign)Place(map, "RoadSign", new Vector3(400, 300));
            sign.Size = 2f;
            sign.SelfActionGroup.ActionEvent = StoryEvent.Event_GameStart;
            sign.SelfActionGroup.AddAction(new WaitAction { ActionLastTime = 1.5f });
            Paint(map, 1, 2, 2);
            Paint(map, 2, 3, 3);
            string path = SaveAs(map, "t5-roundtrip");
            try
            {
                Assert.True(File.Exists(path));
                // The map is emptied before loading, so everything checked next comes from the
                // file.
                map.RemoveAllComponents();
                map.InitMapWithJsonFile(path);
                EngineHost.StepSeconds(1);

                // Names are expected in placement order, with StartPoint first.
                Assert.Equal(new[] { "StartPoint", "RoadSign" }, map.allPlacedComponents.Select(c => c.name));
                var loaded = (RoadSign)map.FindComponentByID(sign.GetComponentID());
                Assert.Equal(2f, loaded.Size);
                Assert.Equal(sign.transform.position, loaded.transform.position);
                Assert.Equal(StoryEvent.Event_GameStart, loaded.SelfActionGroup.ActionEvent);
                // Exactly one action is expected: a WaitAction keeping its 1.5 s duration.
                Assert.Equal(1.5f, Assert.IsType<WaitAction>(Assert.Single(loaded.SelfActionGroup.ActionList)).ActionLastTime);
                Assert.Equal(1, map.allTerrainGrids[2, 2].terrainIndex);
                Assert.Equal(2, map.allTerrainGrids_1[3, 3].terrainIndex);
            }
            finally
            {
                // Runs even when an assert fails, so the saved map does not remain on disk.
                File.Delete(path);
            }
        }

        [Fact]
        public void SaveWithoutStartPointIsRefusedAndOffersOne()
        {
            var map = Editor();
            Place(map, "RoadSign", new Vector3(400, 300));
            // With no StartPoint, saving is expected to open exactly one MessageBox and no
            // InputBox. Confirming it should add a StartPoint to the map.
            map.SaveMap2JsonFile();
            Assert.Null(Object.FindObjectOfType<InputBox>());
            var confirm = Object.FindObjectsOfType<MessageBox>().Single();
            confirm.okButton.onClick.Invoke();
            EngineHost.StepSeconds(1);
            Assert.Contains(map.allPlacedComponents, c => c.name == "StartPoint");
        }

        [Fact]
        public void J30TestRunStartsComponentsAndStopPutsThemBack()
        {
            var map = Editor();
            var sign = Place(map, "RoadSign", new Vector3(400, 300));
            var placedAt = sign.transform.position;
            // Running is given two frames. The map should then be running with the selector shown,
            // a start-point object made, and the RuntimeCollider child from RegisterPrefabs
            // enabled.
            MenuBarController.instance.RunMap();
            EngineHost.StepFrames(2);
            Assert.True(map.isRun && sign.isRun);
            Assert.True(CharacterSelector.instance.isShow);
            Assert.NotNull(map.startPointGameObject);
            Assert.True(sign.transform.Find("RuntimeCollider").GetComponent<Collider2D>().enabled);

            // The sign is moved one unit while running. After StopMap and a second of frames, it
            // is expected back at its edit-time position.
            sign.transform.position += Vector3.right;
            MenuBarController.instance.StopMap();
            EngineHost.StepSeconds(1);
            Assert.False(map.isRun || sign.isRun);
            Assert.Equal(placedAt, sign.transform.position);
            Assert.False(CharacterSelector.instance.isShow);
        }

        [Fact]
        public void J28ActionGroupPanelAddsAndSavesAnActionForTheSelectedComponent()
        {
            var map = Editor();
            var sign = Place(map, "RoadSign", new Vector3(400, 300));
            sign.SendMessage("OnMouseDown");
            var panel = ActionGroupEditPanel.instance;
            Assert.Same(sign.SelfActionGroup, panel.CurrentEditActionGroup);
            Assert.True(panel.window.activeSelf);

            // The new action item needs one frame before its Time InputField is looked up.
            // onEndEdit "2.5" sets the wait, and the dropdown value is the StoryEvent's int value.
            panel.AddActionButton.onClick.Invoke();
            EngineHost.Step();
            panel.ContentTransform.GetComponentInChildren<InputField>().onEndEdit.Invoke("2.5");
            panel.EventDropDown.value = (int)StoryEvent.Event_GameStart;
            panel.SaveButton.onClick.Invoke();

            var group = sign.SelfActionGroup;
            Assert.Equal(StoryEvent.Event_GameStart, group.ActionEvent);
            // No plot is chosen, so PlotID is expected to be the ID of the first plot model.
            Assert.Equal(PlotManager.instance.AllPlotModels[0].ID, group.PlotID);
            Assert.Equal(2.5f, Assert.IsType<WaitAction>(Assert.Single(group.ActionList)).ActionLastTime);
        }

        [Fact]
        public void ActionGroupJsonRoundTripRebuildsActionsByTypeName()
        {
            var map = Editor();
            var group = Place(map, "RoadSign", new Vector3(400, 300)).SelfActionGroup;
            group.PlotID = 2;
            group.ActionEvent = StoryEvent.Event_OnBCUDestroyed;
            group.BCUIndex = 3;
            group.AddAction(new WaitAction { ActionLastTime = 1.5f, showTimerUI = true });
            group.AddAction(new ActionBase { ActionLastTime = 0.5f });

            // A fresh ActionGroup on a new object, so the action types (WaitAction then plain
            // ActionBase) and every field checked can come only from the JSON.
            var copy = new GameObject("Copy").AddComponent<ActionGroup>();
            copy.LoadFromJsonData(JsonMapper.ToObject(group.SaveToJsonData().ToJson()));

            Assert.Equal(new[] { typeof(WaitAction), typeof(ActionBase) }, copy.ActionList.Select(a => a.GetType()));
            Assert.True(((WaitAction)copy.ActionList[0]).showTimerUI);
            Assert.Equal(0.5f, copy.ActionList[1].ActionLastTime);
            Assert.Equal((2, StoryEvent.Event_OnBCUDestroyed, 3, group.ComponentID), (copy.PlotID, copy.ActionEvent, copy.BCUIndex, copy.ComponentID));
        }

        static GameObject ListItem<T>(string name) where T : ToggleItemBase
        {
            // The same layout as the toggle item in Editor (Toggle, Icon image, Name text), for
            // any ToggleItemBase subtype.
            var item = UiPrefab(name);
            item.AddComponent<Toggle>();
            var t = item.AddComponent<T>();
            t.iconImage = Node("Icon", item.transform).AddComponent<Image>();
            t.nameLabel = Node("Name", item.transform).AddComponent<Text>();
            return item;
        }

        static void Confirm()
        {
            // The last MessageBox found is taken to be the one just opened. A second of frames
            // then lets its action finish.
            Object.FindObjectsOfType<MessageBox>().Last().okButton.onClick.Invoke();
            EngineHost.StepSeconds(1);
        }

        static MapPackLoadPanel LoadPanel()
        {
            var loadNode = new GameObject("MapPackLoadPanel");
            // Wired while inactive, then activated and stepped once before the tests look for pack
            // entries in its list.
            loadNode.SetActive(false);
            var load = loadNode.AddComponent<MapPackLoadPanel>();
            load.loadButton = Node("Load", loadNode.transform).AddComponent<Button>();
            load.closeButton = Node("Close", loadNode.transform).AddComponent<Button>();
            load.delectButton = Node("Delete", loadNode.transform).AddComponent<Button>();
            load.noMapPackLabel = Node("NoPacks", loadNode.transform);
            load.mapListContentTran = Node("List", loadNode.transform, typeof(ToggleGroup)).transform;
            load.mapPackUIPrefab = ListItem<MapPackToggleItem>("PackItem");
            // The first Text child is the Name label, since Icon carries only an Image.
            load.mapPackUIPrefab.GetComponent<MapPackToggleItem>().packNameText = load.mapPackUIPrefab.GetComponentInChildren<Text>();
            loadNode.SetActive(true);
            EngineHost.Step();
            return load;
        }

        [Fact]
        public void J29MapPackIsMadeSavedLoadedAndDeleted()
        {
            Editor();
            // Packs are saved into this folder, so it must exist. The two map files hold only an
            // empty JSON object.
            Directory.CreateDirectory(CommonTools.MAPPACK_FILE_PATH);
            var maps = new[] { "t5-a", "t5-b" }.Select(n => CommonTools.MAP_FILE_PATH + n + ".ewmap").ToArray();
            foreach (var m in maps) File.WriteAllText(m, "{}");
            string pack = CommonTools.MAPPACK_FILE_PATH + "t5-pack.pack";
            try
            {
                var node = new GameObject("MapPackEditPanel");
                node.SetActive(false);
                var edit = node.AddComponent<MapPackEditPanel>();
                edit.window = node;
                edit.addButton = Node("Add", node.transform).AddComponent<Button>();
                edit.removeButton = Node("Remove", node.transform).AddComponent<Button>();
                edit.noneMapFileLabelInList = Node("NoMaps", node.transform);
                edit.noneMapFileLabelInSelected = Node("NoSelected", node.transform);
                edit.mapInfoUIPrefab = ListItem<MapFileToggleItem>("MapItem");
                edit.mapListContentTran = Node("List", node.transform, typeof(ToggleGroup)).transform;
                edit.mapSelectedContentTran = Node("Selected", node.transform, typeof(ToggleGroup)).transform;
                edit.mapPackNameInput = Node("Name", node.transform).AddComponent<InputField>();
                edit.mapPackGuidInput = Node("Guid", node.transform).AddComponent<InputField>();
                edit.mapPackDescribeInput = Node("Describe", node.transform).AddComponent<InputField>();
                edit.mapPackLevel = Node("Level", node.transform).AddComponent<Dropdown>();
                edit.newGuidButton = Node("NewGuid", node.transform).AddComponent<Button>();
                edit.currentMapPackInfo = new MapPackInfo();
                node.SetActive(true);

                edit.OnCreateNewMapPackClick();
                System.Action<string> add = name =>
                {
                    edit.mapListContentTran.GetComponentsInChildren<MapFileToggleItem>().Single(i => i.model.mapName == name).toggle.isOn = true;
                    edit.addButton.onClick.Invoke();
                };
                add("t5-a");
                add("t5-b");
                edit.mapPackNameInput.onEndEdit.Invoke("Pack");
                // The panel is switched off and on between edits. The remove that follows is
                // expected to leave only t5-b, and adding t5-a again gives the order t5-b, t5-a
                // that the load check expects.
                node.SetActive(false);
                node.SetActive(true);
                edit.removeButton.onClick.Invoke();
                Assert.Equal(new[] { "t5-b" }, edit.currentMapPackInfo.mapNameList);
                add("t5-a");

                edit.OnSaveMapPackClick();
                var box = Object.FindObjectOfType<InputBox>();
                box.inputFields[0].text = "t5-pack";
                box.okButton.onClick.Invoke();
                EngineHost.StepSeconds(1);
                Assert.True(File.Exists(pack));

                var load = LoadPanel();
                // The saved pack is found by file name without its extension.
                load.mapListContentTran.GetComponentsInChildren<MapPackToggleItem>().Single(i => i.model.fileName == "t5-pack").GetComponent<Toggle>().isOn = true;

                // The edit panel is reset to a new pack before loading, so the name and map list
                // checked next must come from the file. Loading asks for confirmation first.
                edit.OnCreateNewMapPackClick();
                load.loadButton.onClick.Invoke();
                Confirm();
                Assert.Equal("Pack", edit.currentMapPackInfo.packName);
                Assert.Equal(new[] { "t5-b", "t5-a" }, edit.currentMapPackInfo.mapNameList);

                // The load panel is switched on again before its delete button is used.
                load.gameObject.SetActive(true);
                load.delectButton.onClick.Invoke();
                Confirm();
                Assert.False(File.Exists(pack));
            }
            finally
            {
                // Both map files and the pack are deleted whatever the outcome.
                foreach (var m in maps.Append(pack)) File.Delete(m);
            }
        }

        [Fact]
        public void RestartingActionGroupsRunsThemAgainFromTheFirstAction()
        {
            Editor();
            var controller = ActionGroupController.instance;
            var group = new GameObject("Group").AddComponent<ActionGroup>();
            // Three actions of 1 s each. After the restart at 0.5 s, another 1.25 s falls inside
            // the second action's 1 to 2 s span.
            for (int i = 0; i < 3; i++) group.AddAction(new ActionBase { ActionLastTime = 1f });
            controller.OnTriggerPlayOneAction(group);
            EngineHost.StepSeconds(0.5f);
            controller.ReStartCurrentActionGroup();
            EngineHost.StepSeconds(1.25f);
            Assert.Same(group.ActionList[1], group.CurrentAction);

            // 2.5 s more brings the restarted run to 3.75 s, past the 3 s total. The group should
            // then be over and gone from the playing list, and a restart should begin again at the
            // first action.
            EngineHost.StepSeconds(2.5f);
            Assert.True(group.IsAllOver);
            Assert.Empty(controller.playingActionGroup);
            controller.ReStartCurrentActionGroup();
            Assert.True(group.IsRunning);
            Assert.Same(group.ActionList[0], group.CurrentAction);
        }

        [Fact]
        public void DeletingInStoryEditModeRemovesTheListedStoryPack()
        {
            // In story edit mode the load panel is expected to list packs from
            // STORY_MAPPACK_FILE_PATH. The pack is written with SaveMapPack's text and picked by
            // name without .json.
            Editor().SetIsStoryEditMode(true);
            Directory.CreateDirectory(CommonTools.STORY_MAPPACK_FILE_PATH);
            string pack = CommonTools.STORY_MAPPACK_FILE_PATH + "t5-story.json";
            File.WriteAllText(pack, new MapPackInfo { GUID = "g", packName = "Story", mapNameList = { "m" } }.SaveMapPack());
            try
            {
                var load = LoadPanel();
                load.mapListContentTran.GetComponentsInChildren<MapPackToggleItem>().Single(i => i.model.fileName == "t5-story").toggle.isOn = true;
                load.delectButton.onClick.Invoke();
                Confirm();
                Assert.False(File.Exists(pack));
            }
            finally
            {
                File.Delete(pack);
            }
        }

        [Fact]
        public void BoxSelectedComponentsMoveAndDeleteTogether()
        {
            var map = Editor();
            var signs = new[] { Place(map, "RoadSign", new Vector3(300, 300)), Place(map, "RoadSign", new Vector3(400, 350)) };
            var before = signs.Select(c => c.transform.position).ToArray();
            MenuBarController.instance.SetComponentEditMode((int)ComponentEditMode.MultipleTranslate);
            // Dragging from (250, 250) to (450, 400) over three frames draws a box around both
            // signs, placed at (300, 300) and (400, 350).
            EngineHost.mousePosition = new Vector3(250, 250);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            EngineHost.mousePosition = new Vector3(450, 400);
            EngineHost.Step();
            EngineHost.SetMouseButton(0, false);
            EngineHost.Step();
            Assert.All(signs, c => Assert.True(c.isMultipleSelected));

            // A second press, drag and release from the last mouse point moves the selection 10
            // pixels right. Each x is expected to grow by 0.15 world units, so this camera maps 10
            // pixels to 0.15 units.
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step();
            EngineHost.mousePosition += new Vector3(10, 0);
            EngineHost.Step();
            EngineHost.SetMouseButton(0, false);
            EngineHost.Step();
            for (int i = 0; i < 2; i++) Assert.Equal(before[i].x + 0.15f, signs[i].transform.position.x, 4);

            // One Delete is expected to remove both selected signs.
            Press(KeyCode.Delete);
            Assert.Empty(map.allPlacedComponents);
        }
    }
}
