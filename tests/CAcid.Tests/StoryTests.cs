/*
 * Drives story mode end to end inside a headless engine host. Each test rebuilds a story scene
 * from bare game objects, then feeds it key presses, trigger messages and stepped time, and checks
 * the game state that results. StartStory runs first in every test: it clears the message bus and
 * current game data, deletes the first save slot, and creates the managers whose static instances
 * later steps read. Builders such as Zone, Dialog, Bcu, LevelSelect and Map wire the child objects
 * and private fields that prefabs would otherwise supply, and private fields are read and written
 * by name through reflection. Time moves only when a test calls an EngineHost step method, so each
 * assertion follows an explicit count of frames or seconds.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static CAcid.Tests.Game;

namespace CAcid.Tests
{
    public class StoryTests
    {
        /// <summary>
        /// Reads a field by its name and casts the value to T. A renamed field or a value of
        /// another type fails only when the test runs, not at compile time.
        /// </summary>
        static T Get<T>(object target, string field) { return (T)Field(target, field).GetValue(target); }

        /// <summary>A car in the scene (see Game.Car).</summary>
        static PlayerAction Player(bool running = false)
        {
            // The car comes from Game.Car with the running flag passed through. The car is then
            // switched on so its components start before the test uses it.
            var player = Car("Player", running);
            player.gameObject.SetActive(true);
            return player;
        }

        /// <summary>A zone component with its trigger child, as the zone prefabs hold it.</summary>
        static T Zone<T>() where T : ComponentBase
        {
            // The zone and its trigger child are made separately. The child must be named
            // RuntimeEffectCollider, because Touch finds it by that name.
            var go = Make(typeof(T).Name, typeof(T));
            var trigger = Make("RuntimeEffectCollider", typeof(BoxCollider2D), typeof(CollisionChecker2D));
            trigger.transform.SetParent(go.transform);
            trigger.SetActive(true);
            go.SetActive(true);
            var zone = go.GetComponent<T>();
            // Run is called only once the zone and its trigger child are both active, so the zone
            // starts with its collider already under it.
            zone.Run();
            return zone;
        }

        static void Touch(Component zone, Component player)
        {
            // Sends the trigger message by name to the zone's RuntimeEffectCollider child, passing
            // the collider on the car's Head child in place of a physics contact. If either name
            // is missing, Find returns null and this line throws.
            zone.transform.Find("RuntimeEffectCollider").gameObject.SendMessage("OnTriggerEnter2D", player.transform.Find("Head").GetComponent<Collider2D>());
        }

        static void Press(KeyCode key)
        {
            // One press spans two steps, one frame with the key down and one with it up. Code that
            // polls for a key going down therefore sees exactly one press per call.
            EngineHost.SetKey(key, true);
            EngineHost.Step();
            EngineHost.SetKey(key, false);
            EngineHost.Step();
        }

        static void StartStory()
        {
            // The message bus and current game data are cleared before Game.Start. Without this,
            // listeners and data from an earlier test in the same process would carry into this
            // one.
            Messenger.Cleanup();
            GameDataManager.currentGameData = null;
            Game.Start();
            GameConfig.gameMode = GameMode.StoryMode;
            // Removing the first save slot makes the save manager begin from a new save, which the
            // save test checks through isNewSave.
            if (File.Exists(TelvaTix.SAVE_FILE_PATH + "Save0.sav")) File.Delete(TelvaTix.SAVE_FILE_PATH + "Save0.sav");
            // One object carries the plot, collection, character and save managers. The tests
            // later reach them through their static instances.
            Make("Story", typeof(PlotManager), typeof(CollectionManager), typeof(CharacterManager), typeof(SaveManager)).SetActive(true);
            var cam = Make("Main Camera", typeof(Camera), typeof(UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration),
                typeof(UnityStandardAssets.ImageEffects.ColorCorrectionCurves), typeof(GameCamera));
            // The MainCamera tag lets Camera.main find this camera, which the zoom check reads.
            cam.tag = "MainCamera";
            cam.SetActive(true);
            var players = Make("PlayerManager", typeof(CanvasGroup), typeof(Animator), typeof(UnityEngine.UI.Text), typeof(PlayerManager));
            // The repair ticket label is pointed at the Text on the manager's own object, not at a
            // child.
            Set(players.GetComponent<PlayerManager>(), "m_RepairTicketLabel", players.GetComponent<UnityEngine.UI.Text>());
            players.SetActive(true);
            Make("Input", typeof(PlayerActionInputManager)).SetActive(true);
            Make("Joystick", typeof(SingleJoystick), typeof(SingleJoystickTouchController)).SetActive(true);
            var hud = Make("HUD", typeof(bl_HUDText), typeof(HUDManager));
            hud.GetComponent<HUDManager>().HudText = hud.GetComponent<bl_HUDText>();
            hud.SetActive(true);
            // Three frames let the objects made above run their start-up before the camera
            // instance is used below.
            EngineHost.StepFrames(3);
            // Camera movement is switched on and its threshold widened to 100 by 100. Both are set
            // only after the start-up frames, once GameCamera.instance exists.
            GameCamera.instance.canMove = true;
            GameCamera.instance.cameraPosThreshold = new Vector2(100f, 100f);
        }

        /// <summary>A full-screen dialog with its background and window, the fields named given as engine data.</summary>
        static T Dialog<T>(System.Action<T> fill, params (string field, System.Type type)[] parts) where T : FullScreenDialogBase
        {
            // Background and window are made as separate objects. They are parented under the
            // dialog only after every part exists.
            var go = Make(typeof(T).Name, typeof(RectTransform), typeof(T));
            var dialog = go.GetComponent<T>();
            dialog.background = Make("Background", typeof(CanvasGroup), typeof(UnityEngine.UI.Image)).GetComponent<CanvasGroup>();
            dialog.window = Make("Window", typeof(RectTransform), typeof(CanvasGroup)).transform;
            // fill runs before any part is made and before activation, so fields it assigns are in
            // place when the dialog starts. A null fill is skipped.
            fill?.Invoke(dialog);
            // With animation off, show and hide take effect without waiting through animation
            // time.
            dialog.useAnimation = false;
            foreach (var (field, type) in parts)
            {
                // A GameObject part is made with no components and stored as the object itself.
                // Any other type is made with that one component, and the component is stored. So
                // ("m_AdIcon", typeof(GameObject)) stores an object, while ("m_RetryButton",
                // typeof(Button)) stores a Button.
                var part = Make(field, type == typeof(GameObject) ? new System.Type[0] : new[] { type });
                part.transform.SetParent(dialog.window);
                part.SetActive(true);
                Set(dialog, field, type == typeof(GameObject) ? part : (object)part.GetComponent(type));
            }
            // The dialog object is activated last, after its background and window, so its
            // start-up sees every field filled. One frame then lets it run.
            dialog.background.transform.SetParent(go.transform);
            dialog.window.SetParent(go.transform);
            dialog.background.gameObject.SetActive(true);
            dialog.window.gameObject.SetActive(true);
            go.SetActive(true);
            EngineHost.StepFrames(1);
            return dialog;
        }

        static GameOverPanel GameOver()
        {
            // Wires the six fields the game over panel uses. The ad icon is the only one stored as
            // a plain GameObject.
            return Dialog<GameOverPanel>(null, ("m_CODAnimator", typeof(Animator)), ("m_CODDescLabel", typeof(UnityEngine.UI.Text)),
                ("m_RetryButton", typeof(UnityEngine.UI.Button)), ("m_RepairButton", typeof(UnityEngine.UI.Button)),
                ("m_CantRepairHint", typeof(UnityEngine.UI.Text)), ("m_AdIcon", typeof(GameObject)));
        }

        [Fact]
        public void StorySaveFileKeepsPlotsAndTheNewSaveFlag()
        {
            StartStory();
            // StartStory alone must already have written the first save slot.
            Assert.True(File.Exists(TelvaTix.SAVE_FILE_PATH + "Save0.sav"));
            var save = SaveManager.instance.currentSave;
            Assert.True(save.isNewSave);
            // Marks plot 2 finished, saves, and steps three frames. A fresh SaveModel then reads
            // the file back: plot 2 stays finished, plot 1 stays unfinished, and isNewSave reads
            // false after the round trip.
            save.SavePlotList.Find(p => p.ID == 2).IsFinished = true;
            SaveManager.instance.Save();
            EngineHost.StepFrames(3);

            var loaded = new SaveModel();
            Assert.True(loaded.Load());
            Assert.False(loaded.isNewSave);
            Assert.True(loaded.SavePlotList.Find(p => p.ID == 2).IsFinished);
            Assert.False(loaded.SavePlotList.Find(p => p.ID == 1).IsFinished);

            // A save cut short reads as a failure, not as a loaded save.
            string saved = File.ReadAllText(TelvaTix.SAVE_FILE_PATH + "Save0.sav");
            // Keeps only the first half of the text, for example 10 characters of a 20-character
            // file. Load must return false rather than a half-filled save.
            File.WriteAllText(TelvaTix.SAVE_FILE_PATH + "Save0.sav", saved.Substring(0, saved.Length / 2));
            Assert.False(new SaveModel().Load());

            // A mobile save from before a collection was added keeps its level progress.
            File.WriteAllText(TelvaTix.SAVE_FILE_PATH + "0.sav", "{\"version\":1,\"lastPlayedLevelID\":3,\"unlockedLevelID\":4,\"collectionData\":{}}");
            var mobile = new SaveModelMobile(TelvaTix.SAVE_FILE_PATH + "0.sav");
            mobile.Load();
            Assert.Equal(4, mobile.unlockedLevelID);
        }
    

        [Fact]
        public void ZoneBuffsChangeSpeedAndRestoreItWhenTheyExpire()
        {
            StartStory();
            var player = Player();
            // The acceleration zone changes speed by 50 for 0.5 seconds and the deceleration zone
            // by 25 for 1 second. The asserts read these as percentages of commonRunSpeed.
            var fast = Zone<AccelerateZone>();
            fast.speedChangeCount = 50f;
            fast.buffLastTime = 0.5f;
            var slow = Zone<DecelerationZone>();
            slow.speedChangeCount = 25f;
            slow.buffLastTime = 1f;

            Touch(fast, player);
            Touch(slow, player);
            // Both zones are active at once: 50 - 25 = 25 percent, so buffRunSpeed is 0.25 times
            // commonRunSpeed.
            Assert.Equal(player.commonRunSpeed * 0.25f, player.buffRunSpeed, 3);
            EngineHost.StepSeconds(0.7f);
            // At 0.7 seconds the 0.5-second acceleration has run out while the deceleration
            // remains, leaving -0.25 times commonRunSpeed.
            Assert.Equal(-player.commonRunSpeed * 0.25f, player.buffRunSpeed, 3);
            EngineHost.StepSeconds(0.5f);
            // At 1.2 seconds in total the deceleration has also run out, and the buff returns to
            // exactly zero.
            Assert.Equal(0f, player.buffRunSpeed, 3);

            // Two cars that drive off a mobile floor together are both let go.
            var floor = Make("MobileFloor", typeof(MobileFloor));
            var area = Make("Area", typeof(BoxCollider2D), typeof(CollisionChecker2D));
            area.transform.SetParent(floor.transform);
            area.SetActive(true);
            Set(floor.GetComponent<MobileFloor>(), "m_CC2D", area.GetComponent<CollisionChecker2D>());
            floor.SetActive(true);
            var cars = new[] { player, Player() };
            // The outer loop sends every enter before any exit, so both cars are on the floor
            // together when the first one leaves. After 0.1 seconds each car must be unparented
            // and effectedByTerrain must be true again.
            foreach (var message in new[] { "OnTriggerEnter2D", "OnTriggerExit2D" })
                foreach (var car in cars) area.SendMessage(message, car.transform.Find("Head").GetComponent<Collider2D>());
            EngineHost.StepSeconds(0.1f);
            Assert.All(cars, car => Assert.True(car.transform.parent == null && car.effectedByTerrain));
        }
    

        [Fact]
        public void ASavePointBecomesTheRevivePointAndRetryRaisesTheRetryEvent()
        {
            StartStory();
            var panel = GameOver();
            // The car is built running and made the primary player, which the retry moves back to
            // the save point.
            var player = Player(true);
            PlayerManager.instance.primaryPlayer = player;
            var go = Make("SavePoint", typeof(Animator), typeof(SavePoint));
            var area = Make("TriggerArea", typeof(BoxCollider2D), typeof(CollisionChecker2D));
            area.transform.SetParent(go.transform);
            area.SetActive(true);
            Set(go.GetComponent<SavePoint>(), "triggerArea", area.GetComponent<CollisionChecker2D>());
            // The position (5, 3) and the 90-degree turn are what the revive checks compare
            // against, through GetRevivePos and the car's z angle.
            go.transform.position = new Vector3(5f, 3f, 0f);
            go.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
            go.SetActive(true);
            // The level select and map are built first so the save point can be added to the map's
            // placed components before Run.
            LevelSelect();
            Map().allPlacedComponents.Add(go.GetComponent<SavePoint>());
            EngineHost.StepFrames(2);
            go.GetComponent<SavePoint>().Run();
            int retries = 0;
            // The listener is removed right after the click. The later assert of one retry
            // therefore shows the event is broadcast inside the click handler itself, not on a
            // later frame.
            System.Action onRetry = () => retries++;
            Messenger.AddListener(StoryEvent.Event_Retry.ToString(), onRetry);

            // Entering the area with the car's own collider must make this save point
            // SavePoint.current.
            area.SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Assert.Same(go.GetComponent<SavePoint>(), SavePoint.current);
            // Moving the car to (-4, -4) lets the later position check prove that the retry moved
            // it back.
            player.transform.position = new Vector3(-4f, -4f, 0f);
            panel.isShow = true;
            Get<UnityEngine.UI.Button>(panel, "m_RetryButton").onClick.Invoke();
            Messenger.RemoveListener(StoryEvent.Event_Retry.ToString(), onRetry);

            // After five frames the car sits at the revive position with the save point's
            // 90-degree angle. The save point is then in its save cooldown, and the save file
            // lists chapter 0 level 0 as unlocked.
            EngineHost.StepFrames(5);
            Assert.Equal(1, retries);
            Assert.Equal(SavePoint.current.GetRevivePos(), (Vector2)player.transform.position);
            Assert.Equal(90f, player.transform.eulerAngles.z, 1);
            Assert.True(go.GetComponent<SavePoint>().isInSaveCD);
            var saved = new SaveModel();
            saved.Load();
            Assert.Contains(saved.levelInfos, l => l.chapterID == 0 && l.ID == 0 && !l.isLocked);
        }
    

        [Fact]
        public void CameraFollowsThePrimaryPlayer()
        {
            StartStory();
            var player = Player();
            // The car is placed at (3, 2) before it becomes primary, so the camera has to travel
            // to reach it.
            player.transform.position = new Vector3(3f, 2f, 0f);
            PlayerManager.instance.primaryPlayer = player;
            // After two seconds the camera's tracked position must lie within 0.05 of the car, and
            // its x must read 3 to one decimal.
            EngineHost.StepSeconds(2f);
            Assert.True(Vector2.Distance(player.transform.position, GameCamera.instance.cameraPos) < 0.05f);
            Assert.Equal(3f, GameCamera.instance.transform.position.x, 1);

            GameCamera.instance.canZoom = true;
            // A scroll of -1 over two frames must leave the size at 2.5 plus one mouseWheelSpeed,
            // taking 2.5 as the size before scrolling.
            EngineHost.mouseScrollWheel = -1f;
            EngineHost.StepFrames(2);
            Assert.Equal(2.5f + GameCamera.instance.mouseWheelSpeed, Camera.main.orthographicSize);
        }

        [Fact]
        public void ASkillOnItsKeyRunsForItsDurationAndRefusesASecondUseInCooldown()
        {
            StartStory();
            var player = Player();
            PlayerManager.instance.primaryPlayer = player;
            player.skillManager.currentSkillType = SkillEnum.Accel_I;
            // One step runs between choosing the skill and reading the skill key from the input
            // manager.
            EngineHost.Step();
            var key = PlayerActionInputManager.instance.skillKey;

            // Timeline: the first press raises the rate to 1.5. By 1.2 seconds it is back to 1,
            // and a second press then changes nothing. After 9 more seconds (10.2 in total) a
            // third press raises it again, so the cooldown ends somewhere between those two times.
            Press(key);
            Assert.Equal(1.5f, player.basicRunSpeedRate, 3);
            EngineHost.StepSeconds(1.2f);
            Assert.Equal(1f, player.basicRunSpeedRate, 3);
            Press(key);
            Assert.Equal(1f, player.basicRunSpeedRate, 3);
            EngineHost.StepSeconds(9f);
            Press(key);
            Assert.Equal(1.5f, player.basicRunSpeedRate, 3);
        }
    

        [Fact]
        public void RewardChoiceOffersThreeWeightedRewardsAndNoCasualOnesInAnElitePack()
        {
            StartStory();
            PlayerAction.self = Player();
            // fill builds the toggle group and three reward items, each with its description label
            // wired, before the dialog starts.
            var manager = Dialog<RewardManager>(d =>
            {
                d.toggleGroup = Make("Rewards", typeof(IndexToggleGroup)).GetComponent<IndexToggleGroup>();
                for (int i = 0; i < 3; i++)
                {
                    var item = Make("Reward" + i, typeof(IndexToggle), typeof(UnityEngine.UI.Text), typeof(RewardItem));
                    Set(item.GetComponent<RewardItem>(), "m_DescLabel", item.GetComponent<UnityEngine.UI.Text>());
                    item.transform.SetParent(d.toggleGroup.transform);
                    item.SetActive(true);
                }
                d.toggleGroup.gameObject.SetActive(true);
            });
            // The elite pack is set before Show. Since the draw is random, it is repeated 20
            // times. Every Show must fill the three items with three different types, none of them
            // MultiSupplies or TeamRevive.
            MapPackInfo.CurrentMapPackInfo = new MapPackInfo { packType = MapPackType.Elite };
            var items = manager.toggleGroup.GetComponentsInChildren<RewardItem>();
            for (int n = 0; n < 20; n++)
            {
                manager.Show();
                var chosen = System.Array.ConvertAll(items, r => r.rewardType);
                Assert.Equal(3, new System.Collections.Generic.HashSet<RewardType>(chosen).Count);
                Assert.DoesNotContain(RewardType.MultiSupplies, chosen);
                Assert.DoesNotContain(RewardType.TeamRevive, chosen);
                manager.Hide();
            }
            // Resetting the static pack info keeps the elite pack from carrying into other tests.
            MapPackInfo.CurrentMapPackInfo = null;
        }
    

        [Fact]
        public void AnActionGroupPlaysATalkAndAWaitThenEnds()
        {
            StartStory();
            // The action controller and talk message manager share one object, and the countdown
            // gets its timer label.
            Make("Actions", typeof(ActionGroupController), typeof(TalkMsgManager)).SetActive(true);
            var countdown = Make("Countdown", typeof(UnityEngine.UI.Text), typeof(Countdown));
            Set(countdown.GetComponent<Countdown>(), "m_TimerLabel", countdown.GetComponent<UnityEngine.UI.Text>());
            countdown.SetActive(true);
            var talk = Make("TalkMsgUI", typeof(CanvasGroup), typeof(TalkMsgUI)).GetComponent<TalkMsgUI>();
            talk.talkerNameLabel = Make("Name", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            talk.talkTextLabel = Make("Text", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            talk.portraits = new TalkPortraitUIController[2];
            for (int i = 0; i < 2; i++)
            {
                var portrait = Make("Portrait" + i, typeof(TalkPortraitUIController)).GetComponent<TalkPortraitUIController>();
                // Each portrait's border animator has a Noise child, and the character animator is
                // pointed at the same Animator as the border.
                portrait.m_BorderAnimator = Make("ChatBorder", typeof(Animator)).GetComponent<Animator>();
                portrait.m_BorderAnimator.transform.SetParent(portrait.transform);
                Make("Noise", typeof(Animator), typeof(CanvasGroup)).transform.SetParent(portrait.m_BorderAnimator.transform);
                portrait.m_CharacterAnimator = portrait.m_BorderAnimator.gameObject.GetComponent<Animator>();
                // Passing true includes inactive children, so every object under the portrait is
                // switched on.
                foreach (var t in portrait.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
                talk.portraits[i] = portrait;
            }
            talk.gameObject.SetActive(true);
            EngineHost.Step();

            var group = Make("Group", typeof(ActionGroup)).GetComponent<ActionGroup>();
            group.gameObject.SetActive(true);
            var say = new TalkAction();
            // The talk model with id 2 is expected to name the character with id 2, as the name
            // assert below checks.
            say.SetModel(TalkMsgManager.instance.FindTalkModelById(2));
            group.AddAction(say);
            group.AddAction(new WaitAction { ActionLastTime = 0.5f });
            // The group plays the talk, then a 0.5-second wait. After one step the talk is showing
            // and current. After the talk's own duration plus 0.1 seconds the talk UI is hidden
            // and the wait is current. After 0.6 more seconds, longer than the wait, the whole
            // group is over.
            ActionGroupController.instance.OnTriggerPlayOneAction(group);
            EngineHost.Step();

            Assert.True(talk.isShow && talk.isPlaying);
            Assert.Equal(CharacterManager.instance.FindCharacterModelById(2).Name, talk.talkerNameLabel.text);
            Assert.Same(say, group.CurrentAction);
            EngineHost.StepSeconds(say.ActionLastTime + 0.1f);
            Assert.False(talk.isShow);
            Assert.IsType<WaitAction>(group.CurrentAction);
            EngineHost.StepSeconds(0.6f);
            Assert.True(group.IsAllOver);
        }
    

        [Fact]
        public void WindAndSnowActionsDriveTheWeather()
        {
            StartStory();
            // The weather object holds the manager, the wind controller and the effector. Snow and
            // the wind zone are children, and the particle system goes into the private m_SnowPS
            // field.
            var weather = Make("Weather", typeof(WeatherManager), typeof(WindController), typeof(AreaEffector2D));
            var snow = Make("Snow", typeof(ParticleSystem));
            var zone = Make("WindZone", typeof(WindZone));
            snow.transform.SetParent(weather.transform);
            zone.transform.SetParent(weather.transform);
            snow.SetActive(true);
            zone.SetActive(true);
            Set(weather.GetComponent<WeatherManager>(), "m_SnowPS", snow.GetComponent<ParticleSystem>());
            weather.GetComponent<WindController>().WindPowerEffector = weather.GetComponent<AreaEffector2D>();
            weather.SetActive(true);

            // Both actions start without any group, and a single step must apply them. Wind power
            // 0.5 appears as windMain, angle 90 as the effector's forceAngle, and snow power 80 as
            // an emission rate of 5000.
            new SetWindAction { WindPower = 0.5f, WindAngle = 90f }.StartAction();
            new SetSnowAction { snowPower = 80 }.StartAction();
            EngineHost.Step();

            Assert.Equal(0.5f, zone.GetComponent<WindZone>().windMain);
            Assert.Equal(90f, weather.GetComponent<AreaEffector2D>().forceAngle);
            Assert.Equal(5000f, snow.GetComponent<ParticleSystem>().emission.rateOverTime.constant);

            // A placed adornment whose animator holds a Win trigger plays it when a car reaches the end.
            var tree = Make("DeadTree", typeof(Animator), typeof(SpriteRenderer), typeof(DeadTree));
            tree.GetComponent<DeadTree>().hasWinAnimation = true;
            // The Win trigger is reset before anything runs, so the later GetBool proves the game
            // set it.
            tree.GetComponent<Animator>().ResetTrigger("Win");
            tree.SetActive(true);
            Map().allPlacedComponents.Add(tree.GetComponent<DeadTree>());
            // The check follows with no step between, so setting isSucceed on a new car must fire
            // the tree's trigger at once.
            Player().isSucceed = true;
            Assert.True(tree.GetComponent<Animator>().GetBool("Win"));
        }
    

        static Boss_BCU Bcu(Boss_BCU.BCU_TYPE type)
        {
            var go = Make("Boss_BCU", typeof(Animator), typeof(SpriteRenderer), typeof(EdgeHelper), typeof(Boss_BCU));
            var area = Make("Area", typeof(BoxCollider2D), typeof(CollisionChecker2D));
            var bar = Make("Progress", typeof(UnityEngine.UI.Slider));
            area.transform.SetParent(go.transform);
            bar.transform.SetParent(go.transform);
            area.SetActive(true);
            bar.SetActive(true);
            var bcu = go.GetComponent<Boss_BCU>();
            // The type and the two private fields are set while the object is still inactive, so
            // the unit starts with them in place.
            bcu.BcuType = type;
            Set(bcu, "m_CC2D", area.GetComponent<CollisionChecker2D>());
            Set(bcu, "m_Progressbar", bar.GetComponent<UnityEngine.UI.Slider>());
            go.SetActive(true);
            return bcu;
        }

        [Fact]
        public void TheBossCoreDiesOnlyWhenTheCenterUnitFallsAfterTheFourCorners()
        {
            StartStory();
            // The central core unit is started with Run, and the boss gets a body checker and a
            // watch line with its own collider.
            var ccu = Make("Boss_CCU", typeof(Animator), typeof(Boss_CCU)).GetComponent<Boss_CCU>();
            ccu.gameObject.SetActive(true);
            ccu.Run();
            var boss = Make("BossRobot", typeof(Rigidbody2D), typeof(Animator), typeof(BossRobot)).GetComponent<BossRobot>();
            boss.cc2D = Make("Body", typeof(BoxCollider2D), typeof(CollisionChecker2D)).GetComponent<CollisionChecker2D>();
            boss.watchLineRenderer = Make("Watch", typeof(LineRenderer), typeof(CircleCollider2D), typeof(CollisionChecker2D)).GetComponent<LineRenderer>();
            boss.gameObject.SetActive(true);
            // The car is built directly with Car so a picker, its icon and its pick range can be
            // added before the car is switched on.
            var player = Car("Player");
            var picker = player.gameObject.AddComponent<PlayerPicker>();
            picker.InteractiveIcon = Make("InteractiveIcon").transform;
            foreach (var part in new[] { picker.InteractiveIcon.gameObject, Make("Helper_PickedRange", typeof(CircleCollider2D), typeof(CollisionChecker2D)) })
            {
                part.transform.SetParent(player.transform);
                part.SetActive(true);
            }
            player.gameObject.SetActive(true);
            PlayerManager.instance.primaryPlayer = player;
            // One interaction sends a stay message from the car, presses the interact key, then
            // waits 2.2 seconds for the unit to finish.
            void Interact(Boss_BCU bcu)
            {
                bcu.SendMessage("OnTriggerStay2D", player.GetComponent<Collider2D>());
                Press(PlayerActionInputManager.instance.interactiveKey);
                EngineHost.StepSeconds(2.2f);
            }
            var destroyed = new System.Collections.Generic.List<Boss_BCU.BCU_TYPE>();
            // Collects the type carried by each destroy broadcast, in order.
            Messenger.AddListener<Boss_BCU.BCU_TYPE>("StoryMode_BCU_Destroyed", destroyed.Add);
            var center = Bcu(Boss_BCU.BCU_TYPE.Center);

            // AbyssDetect is scheduled for 0.3 seconds. Entering the center's area must cancel it
            // and parent the car to the center.
            player.Invoke("AbyssDetect", 0.3f);
            Get<CollisionChecker2D>(center, "m_CC2D").SendMessage("OnTriggerEnter2D", player.transform.Find("Head").GetComponent<Collider2D>());
            Assert.False(player.IsInvoking("AbyssDetect"));
            Assert.Same(center.transform, player.transform.parent);
            // The center is tried first and must not be destroyed. The loop then walks LeftUpper
            // through RightBottom in enum order, which relies on those four values being
            // contiguous.
            Interact(center);
            Assert.Empty(destroyed);
            for (var type = Boss_BCU.BCU_TYPE.LeftUpper; type <= Boss_BCU.BCU_TYPE.RightBottom; type++) Interact(Bcu(type));
            Assert.False(ccu.hasDestroyed || boss.hasDestroyed);
            // With the four corners down, the center falls too. The core and boss are destroyed,
            // the last broadcast is Center, and 5 = 4 corners + 1 center broadcasts arrive in all.
            Interact(center);

            Assert.True(ccu.hasDestroyed && boss.hasDestroyed);
            Assert.Equal(Boss_BCU.BCU_TYPE.Center, destroyed[destroyed.Count - 1]);
            Assert.Equal(5, destroyed.Count);
        }
    

        [Fact]
        public void DrivingIntoAnIceWallKillsTheCarAndShowsTheGameOverPanel()
        {
            StartStory();
            GameOver();
            // A talk UI and an action controller are present when the car dies.
            Make("TalkMsgUI", typeof(CanvasGroup), typeof(TalkMsgUI)).SetActive(true);
            Make("Actions", typeof(ActionGroupController)).SetActive(true);
            var player = Player(true);
            PlayerManager.instance.primaryPlayer = player;
            EngineHost.StepFrames(2);
            var wall = Make("Terrain", typeof(BoxCollider2D), typeof(TerrainGrid));
            // The wall is on TerrainLayer, and both of the grid's collider fields point at its
            // single box collider. The Mortal effect is set after activation.
            wall.layer = LayerMask.NameToLayer("TerrainLayer");
            var grid = wall.GetComponent<TerrainGrid>();
            Set(grid, "m_SubGridGroup", wall.transform);
            Set(grid, "m_BoxCollider", wall.GetComponent<BoxCollider2D>());
            Set(grid, "m_ExBoxCollider", wall.GetComponent<BoxCollider2D>());
            wall.SetActive(true);
            grid.effect = TerrainEffect.Mortal;

            // A stay message from the wall reaching the car's dead effects area must kill the car
            // at once. The cause is IceWall, control is taken away, and the game over panel shows.
            Get<CollisionChecker2D>(player, "m_DeadEffectsInteractiveArea").gameObject.SendMessage("OnTriggerStay2D", wall.GetComponent<Collider2D>());

            Assert.True(player.isDead);
            Assert.Equal(CauseOfDeath.IceWall, player.codRecorder);
            Assert.False(player.canControl);
            Assert.True(GameOverPanel.instance.isShow);

            // The switch key hands control to the second car, and a robot that kills it names its cause.
            GameOverPanel.instance.Hide();
            var manager = PlayerManager.instance;
            manager.IconHelper = Make("Icons", typeof(PlayerStatusIconHelper)).GetComponent<PlayerStatusIconHelper>();
            manager.IconHelper.frontItem = Make("Front", typeof(RectTransform)).GetComponent<RectTransform>();
            manager.IconHelper.backItem = Make("Back", typeof(RectTransform)).GetComponent<RectTransform>();
            manager.secondaryHeadIcon = Make("SecondHead", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            var second = Player(true);
            manager.secondaryPlayer = second;
            // One press of the switch key swaps the two cars: the second becomes primary and the
            // first becomes secondary.
            Press(PlayerActionInputManager.instance.switchPlayerKey);
            Assert.Same(second, manager.primaryPlayer);
            Assert.Same(player, manager.secondaryPlayer);

            var fence = Make("FenceRobot", typeof(Animator), typeof(FenceRobot));
            var laser = Make("Laser", typeof(BoxCollider2D));
            // The laser sits on EffectsLayer. It and the other animator are stored as transforms
            // in m_Another and m_Laser.
            laser.layer = LayerMask.NameToLayer("EffectsLayer");
            foreach (var (field, part) in new[] { ("m_Another", Make("Another", typeof(Animator))), ("m_Laser", laser) })
            {
                part.transform.SetParent(fence.transform);
                part.SetActive(true);
                Set(fence.GetComponent<FenceRobot>(), field, part.transform);
            }
            fence.SetActive(true);
            Get<CollisionChecker2D>(second, "m_DeadEffectsInteractiveArea").gameObject.SendMessage("OnTriggerStay2D", laser.GetComponent<Collider2D>());
            // After 1.1 seconds the panel's label must hold the localized text for key
            // dead_dialog_12, the key picked for the fence robot's cause.
            EngineHost.StepSeconds(1.1f);
            Assert.Equal("dead_dialog_12", GameOverPanel.instance.GetDeadDialogKeyRandom(second.codRecorder));
            Assert.Equal(L10NManager.instance["dead_dialog_12"], Get<UnityEngine.UI.Text>(GameOverPanel.instance, "m_CODDescLabel").text);
        }

        [Fact]
        public void APatrolTrapsAndAChaseRobotsDamageAreaKillTheCarWithTheirCause()
        {
            StartStory();
            GameOver();
            var trap = Make("PatrolTrap", typeof(PatrolTrap));
            var robot = Make("ChaseRobot", typeof(Animator), typeof(ChaseRobot));
            // The trap and the robot each get RuntimeCollider and RuntimeDamageCollider plus their
            // own extra children. Every child carries the same five components on EffectsLayer,
            // and each hazard is started with Run.
            foreach (var (hazard, parts) in new[] { (trap, new[] { "TrapEffect" }), (robot, new[] { "Helper_WatchCollider", "MaxChase" }) })
            {
                foreach (var name in new[] { "RuntimeCollider", "RuntimeDamageCollider" }.Concat(parts))
                {
                    var part = Make(name, typeof(BoxCollider2D), typeof(CircleCollider2D), typeof(CollisionChecker2D), typeof(LineRenderer), typeof(SpriteRenderer));
                    part.layer = LayerMask.NameToLayer("EffectsLayer");
                    part.transform.SetParent(hazard.transform);
                    part.SetActive(true);
                }
                hazard.SetActive(true);
                hazard.GetComponent<ComponentBase>().Run();
            }
            // The trap's cooldown is cut to 0.5 seconds, and 0.6 seconds pass before the damage
            // colliders are checked.
            trap.GetComponent<PatrolTrap>().ActiveTrapCD = 0.5f;
            EngineHost.StepSeconds(0.6f);
            foreach (var (hazard, cause) in new[] { (trap, CauseOfDeath.PatrolTrap), (robot, CauseOfDeath.ChaseRobot) })
            {
                var damage = hazard.transform.Find("RuntimeDamageCollider").GetComponent<BoxCollider2D>();
                Assert.True(damage.enabled);
                var player = Player(true);
                PlayerManager.instance.primaryPlayer = player;
                EngineHost.StepFrames(2);
                // A fresh car meets each hazard's damage collider, so the first death does not
                // affect the second.
                Get<CollisionChecker2D>(player, "m_DeadEffectsInteractiveArea").gameObject.SendMessage("OnTriggerStay2D", damage);
                Assert.True(player.isDead);
                Assert.Equal(cause, player.codRecorder);
                EngineHost.StepSeconds(1.1f);
                // The text key is built from the cause's integer value, so reordering CauseOfDeath
                // changes which text is expected.
                Assert.Equal(L10NManager.instance["dead_dialog_" + (int)cause], Get<UnityEngine.UI.Text>(GameOverPanel.instance, "m_CODDescLabel").text);
                GameOverPanel.instance.Hide();
            }
        }
    

        [Fact]
        public void AMoveOrderAnswersTheConfiguredMouseButtonOnly()
        {
            StartStory();
            var input = PlayerActionInputManager.instance;
            // Moving is bound to the right button. Left held alone gives no move order; with right
            // also held, a move order is reported.
            input.movementButton = (int)MouseButton.MouseRight;
            EngineHost.SetMouseButton(0, true);
            Assert.False(input.IsInputMoveOrder());
            EngineHost.SetMouseButton(1, true);
            Assert.True(input.IsInputMoveOrder());
        }
    

        /// <summary>Builds a prefab kept as an asset, as the engine holds one a field points at.</summary>
        static GameObject Prefab(string name, params System.Type[] components)
        {
            var go = Make(name, components);
            // The prefab is registered under "Prefabs/Story/" followed by its name.
            EngineHost.RegisterPrefab("Prefabs/Story/" + name, go);
            return go;
        }

        /// <summary>The level select of the story scene: chapters and levels from the story pack.</summary>
        static StoryMapManager LevelSelect()
        {
            // The user info manager is created before the level select object is activated.
            Make("UserInfoManager", typeof(UserInfoManager)).SetActive(true);
            var level = Prefab("LevelItem", typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Toggle), typeof(LevelItem));
            // The three images are children of the level item prefab and are stored in the fields
            // of the same names.
            foreach (var image in new[] { "m_HighlightedImage", "m_LockImage", "m_LockImageHighlighted" })
            {
                var child = Make(image, typeof(UnityEngine.UI.Image));
                child.transform.SetParent(level.transform);
                child.SetActive(true);
                Set(level.GetComponent<LevelItem>(), image, child.GetComponent<UnityEngine.UI.Image>());
            }
            var go = Make("StoryMapManager", typeof(CanvasGroup), typeof(UnityEngine.UI.ToggleGroup), typeof(StoryMapManager));
            var manager = go.GetComponent<StoryMapManager>();
            manager.chapterItemPrefab = Prefab("ChapterItem", typeof(CanvasGroup), typeof(ChapterItem));
            manager.levelItemPrefab = level;
            var selector = Make("Chapters", typeof(ChapterItemSelector));
            foreach (var (field, type) in new[] { ("m_LeftButton", typeof(UnityEngine.UI.Button)), ("m_RightButton", typeof(UnityEngine.UI.Button)), ("m_ChapterTitleLabel", typeof(UnityEngine.UI.Text)) })
                Set(selector.GetComponent<ChapterItemSelector>(), field, Make(field, type).GetComponent(type));
            selector.SetActive(true);
            Set(manager, "m_ChapterSelector", selector.GetComponent<ChapterItemSelector>());
            Set(manager, "m_SelectLevelButton", Make("Select", typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>());
            // The gaming UI and the no-signal text are stored as plain GameObjects.
            Set(manager, "m_GamingUI", Make("GamingUI", typeof(CanvasGroup)));
            Set(manager, "m_ScreenShotImage", Make("Shot", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
            Set(manager, "m_NoSignalText", Make("NoSignal"));
            go.SetActive(true);
            return manager;
        }

        /// <summary>The story scene's map with its layers and border.</summary>
        static MapCreater Map()
        {
            var map = Make("MapCreater", typeof(MapCreater));
            var border = Make("MapBorder", typeof(BoxCollider2D));
            foreach (var part in new[] { Make("ComponentLayer"), Make("HelperLayer"), border })
            {
                part.transform.SetParent(map.transform);
                part.SetActive(true);
            }
            // The border is stored as a GameObject, while the component and helper layers are only
            // children found under the map.
            Set(map.GetComponent<MapCreater>(), "m_MapBorder", border);
            map.SetActive(true);
            return map.GetComponent<MapCreater>();
        }

        [Fact]
        public void ClearingAChapterUnlocksTheNextOneFromTheStoryPackAndLoadsIt()
        {
            StartStory();
            var manager = LevelSelect();
            var clear = Make("ClearPanel", typeof(Animator), typeof(ClearPanel));
            Set(clear.GetComponent<ClearPanel>(), "m_NextLevelButton", Make("Next", typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>());
            clear.SetActive(true);
            EngineHost.StepFrames(2);

            // The story pack yields two chapters, the second named Chapter2. Only chapter 0 level
            // 0 starts unlocked, and it is the current level.
            Assert.Equal(2, manager.chapterItems.Count);
            Assert.Equal("Chapter2", manager.chapterItems[1].model.mapName);
            Assert.False(manager.levelItems[0, 0].model.isLocked);
            Assert.True(manager.levelItems[1, 0].model.isLocked);
            Assert.Same(manager.levelItems[0, 0], manager.currentLevelItem);

            // The clear panel is shown and given three frames before its next-level button is
            // clicked.
            clear.GetComponent<ClearPanel>().Show();
            EngineHost.StepFrames(3);
            Get<UnityEngine.UI.Button>(clear.GetComponent<ClearPanel>(), "m_NextLevelButton").onClick.Invoke();

            // The click moves to chapter 1 and records it as last played. The save unlocks that
            // chapter's first level while its second stays locked.
            Assert.Same(manager.chapterItems[1], manager.currentChapterItem);
            Assert.Equal(1, SaveManager.instance.currentSave.lastPlayedLevelInfo.chapterID);
            var saved = new SaveModel();
            saved.Load();
            Assert.False(saved.levelInfos.Find(l => l.chapterID == 1 && l.ID == 0).isLocked);
            Assert.True(saved.levelInfos.Find(l => l.chapterID == 1 && l.ID == 1).isLocked);

            // A map file written without a byte-order mark reads whole.
            string path = Path.Combine(Game.PersistentPath, "NoMark.json");
            // UTF8Encoding(false) writes no byte-order mark, and the reader must still return the
            // text unchanged.
            File.WriteAllText(path, "{\"mapInfo\":{}}", new System.Text.UTF8Encoding(false));
            Assert.Equal("{\"mapInfo\":{}}", CommonTools.ReadJsonAndroid(path, out _));
        }
    

        [Fact]
        public void CarsUnlockByCollectionsFromTheTableAndTheChosenCarReplacesThePlayer()
        {
            StartStory();
            // Sets the PlayerPrefs keys Car0 to Car2 to 1 and marks two collections as newly got,
            // before the panel reads them.
            for (int i = 0; i < 3; i++) PlayerPrefs.SetInt("Car" + i, 1);
            Make("AdManager", typeof(AdManager)).SetActive(true);
            CollectionManager.instance.AllCollectionModels[0].CollectionState = CollectionState.NewGet;
            CollectionManager.instance.AllCollectionModels[1].CollectionState = CollectionState.NewGet;
            var self = Player();
            PlayerManager.instance.primaryPlayer = self;
            var item = Prefab("CarItem", typeof(UnityEngine.UI.Toggle), typeof(CarItem));
            var car = item.GetComponent<CarItem>();
            car.toggle = item.GetComponent<UnityEngine.UI.Toggle>();
            car.image = Make("Image", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>();
            car.toggle.targetGraphic = car.image;
            car.skillDesc = Make("Desc", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            car.newText = Make("New");
            car.animationPlayer = Make("Animation", typeof(UnityEngine.UI.Image), typeof(Play2DAnimation)).GetComponent<Play2DAnimation>();
            foreach (var part in new Component[] { car.image, car.skillDesc, car.newText.transform, car.animationPlayer })
            {
                part.transform.SetParent(item.transform);
                part.gameObject.SetActive(true);
            }
            var buy = Prefab("BuyItem", typeof(UnityEngine.UI.Button), typeof(BuyItem)).GetComponent<BuyItem>();
            buy.priceLabel = Make("Price", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            buy.countLabel = buy.priceLabel;
            buy.adIcon = Make("Ad");
            var panel = Dialog<CarUnlockPanel>(d =>
            {
                d.carPrefabs = new GameObject[3];
                // Each car prefab is also registered under "Prefabs/Story/Car" with its index.
                for (int i = 0; i < 3; i++) EngineHost.RegisterPrefab("Prefabs/Story/Car" + i, (d.carPrefabs[i] = Car("Car" + i).gameObject));
                d.carItemPrefab = item;
                d.buyItemPrefab = buy.gameObject;
                d.getRepairTicketButton = Make("Ticket", typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>();
                d.getRepairTicketCDLabel = Make("TicketCD", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
                // The content and buy item containers go under the window and into private fields,
                // beside the parts passed as tuples below.
                foreach (var field in new[] { "m_Content", "m_BuyItemContainer" })
                {
                    var content = Make(field);
                    content.transform.SetParent(d.window);
                    content.SetActive(true);
                    Set(d, field, content.transform);
                }
            }, ("m_ToggleGroup", typeof(UnityEngine.UI.ToggleGroup)), ("m_SelectButton", typeof(UnityEngine.UI.Button)),
                ("m_RepairTicketLabel", typeof(UnityEngine.UI.Text)));
            var items = Get<System.Collections.Generic.List<CarItem>>(panel, "m_CarItems");

            // Three items are built. Item 2 needs 2 collections and an ad, yet stays unlocked with
            // the two collections held, while item 1 is locked.
            Assert.Equal(3, items.Count);
            Assert.Equal(2, items[2].unlockCollectionCount);
            Assert.True(items[2].needWatchAd);
            Assert.True(items[1].isLocked);
            Assert.False(items[2].isLocked);
            Assert.True(Get<UnityEngine.UI.Button>(panel, "m_SelectButton").interactable);
            panel.Show();
            // Choosing item 2 and selecting must replace PlayerAction.self with a new car of type
            // 2 and store index 2 in the current save.
            items[2].toggle.isOn = true;
            Get<UnityEngine.UI.Button>(panel, "m_SelectButton").onClick.Invoke();
            EngineHost.Step();

            Assert.NotSame(self, PlayerAction.self);
            Assert.Equal(2, PlayerAction.self.characterType);
            Assert.Equal(2, SaveManager.instance.currentSave.currentSelectPlayerIndex);
        }
    

        [Fact]
        public void LoadingAStoryMapClearsTheNpc()
        {
            StartStory();
            Make("Npcs", typeof(ActionGroupController), typeof(NpcController)).SetActive(true);
            var npc = Player();
            npc.masterType = MasterType.Npc;
            NpcController.instance.CurrentNpc = npc;

            // The load-complete broadcast passes false. After one step the current NPC reference
            // must be cleared.
            Messenger.Broadcast<bool>("StoryMode_LoadMapCompleted", false);
            EngineHost.Step();

            Assert.Null(NpcController.instance.CurrentNpc);
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // NPC object was destroyed.
            Assert.True(npc == null);
        }
    }
}
