// Shared scene set-up for the tests: one persistent data folder for the run, set before any game
// type is touched, and the first scene loaded on a clean engine as the start loads it.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using CAcid.Example;
using DG.Tweening;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CAcid.Tests
{
    public static class Game
    {
        public static readonly string PersistentPath = Path.Combine(Path.GetTempPath(), "CAcid.Tests-" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void SetPaths()
        {
            Directory.CreateDirectory(PersistentPath);
            EngineHost.SetPaths(null, PersistentPath);
        }

        /// <summary>A clean engine with the first scene loaded and its first frames run.</summary>
        public static void Start(int frames = 3)
        {
            DOTween.KillAll();
            EngineHost.Reset();
            GlobalObjectsController.isExist = false;
            FirstScene.Load();
            EngineHost.StepFrames(frames);
        }

        /// <summary>Sets a serialized field the way the engine fills it from a prefab.</summary>
        public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

        public static FieldInfo Field(object target, string field)
        {
            var t = target.GetType();
            FieldInfo f = null;
            while (f == null && t != null) { f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); t = t.BaseType; }
            return f;
        }

        /// <summary>An object with the given components, added inactive and then woken as a prefab instance is.</summary>
        public static GameObject Make(string name, params System.Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }

        /// <summary>The car prefab, as engine data: body, buffs, skills, "Head", wheels, trigger areas and the dead point.
        /// Unless running, its own Start and Update stay off and tests drive what they need.</summary>
        public static PlayerAction Car(string name, bool running = false)
        {
            var go = Make(name, typeof(Rigidbody2D), typeof(Animator), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(SpriteList),
                typeof(BuffManager), typeof(SkillManager), typeof(SyncPosition), typeof(SyncRotation), typeof(PlayerAction));
            go.GetComponent<SpriteList>().sprites = new Sprite[0];
            var player = go.GetComponent<PlayerAction>();
            GameObject Child(string name, Transform parent, params System.Type[] components)
            {
                var child = Make(name, components);
                child.transform.SetParent(parent);
                child.SetActive(true);
                return child;
            }
            Child("Head", go.transform, typeof(BoxCollider2D));
            player.shadow = Child("Shadow", go.transform, typeof(SpriteRenderer)).transform;
            player.runSE = Child("RunSE", go.transform);
            player.idleSE = Child("IdleSE", go.transform);
            player.wheelController = Child("Wheels", go.transform, typeof(WheelTrailController)).GetComponent<WheelTrailController>();
            for (int i = 0; i < 3; i++) Child("Trail" + i, player.wheelController.transform, typeof(ParticleSystem));
            var areas = Child("Areas", go.transform).transform;
            foreach (var area in new[] { "m_HeadTerrainInteractiveArea", "m_TailTerrainInteractiveArea", "m_DeadEffectsInteractiveArea" })
                Set(player, area, Child(area, areas, typeof(BoxCollider2D), typeof(CollisionChecker2D)).GetComponent<CollisionChecker2D>());
            player.deadPoint = Child("DeadPoint", go.transform, typeof(BoxCollider2D), typeof(PlayerDeadPoint)).GetComponent<PlayerDeadPoint>();
            player.deadPoint.nameLabel = Child("Name", player.deadPoint.transform, typeof(TextMesh)).GetComponent<TextMesh>();
            player.characterId = 1;
            player.buffManager = go.GetComponent<BuffManager>();
            player.enabled = running;
            go.tag = "Player";
            return player;
        }
    }
}
