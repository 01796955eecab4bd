/*
 * Base fixture for the minimap tests: each test class derives from it, so xUnit builds a fresh
 * Scene for every test and disposes it afterwards. The constructor first empties the static
 * registries, then creates the plug-in, a run, a HUD, a camera and a local player, and links them
 * through a camera rig. Protected helpers add objects, step frames, press keys and find parts of
 * the map UI by name. Tests share this static state, which is why parallel execution is turned off
 * for the assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cartographer.Tests
{
    /// <summary>Plays the hosts: loads the plug-in, builds a run with the local player at the origin
    /// facing north under a camera looking north, and runs frames. Everything is torn down afterwards.</summary>
    public class Scene : IDisposable
    {
        /// <summary>
        /// Every GameObject created through Track, all destroyed in Dispose.
        /// </summary>
        private readonly List<GameObject> objects = new List<GameObject>();
        protected readonly CartographerPlugin Plugin;
        protected readonly HUD Hud;
        protected readonly Camera SceneCam;
        protected readonly CharacterBody Player;

        public Scene()
        {
            // Static state survives between tests, so the plug-in list, asset catalogue, options,
            // local users, pickups and the GameIcons cache are all emptied before anything is
            // built.
            Chainloader.PluginInfos.Clear();
            Addressables.Catalog.Clear();
            ModSettingsManager.Options.Clear();
            LocalUserManager.localUsersList.Clear();
            PickupCatalog.pickupDefs.Clear();
            ((IDictionary)typeof(GameIcons).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // Listed before the plug-in is created, matching the options registration that
            // MinimapTests counts.
            Chainloader.PluginInfos["com.rune580.riskofoptions"] = new BepInEx.PluginInfo();

            Plugin = New<CartographerPlugin>("Plugin", Vector3.zero);
            New<Run>("Run", Vector3.zero);
            Hud = New<HUD>("HUD", Vector3.zero);
            // The map is expected as the first child of this container; see Root.
            Hud.mainContainer = Track(new GameObject("MainContainer", typeof(RectTransform)));
            // The camera is 5 m up and 10 m back with default rotation, so it looks along +z,
            // which the tests treat as north.
            SceneCam = New<Camera>("Camera", new Vector3(0f, 5f, -10f));
            // The local player stands at the origin facing +z.
            Player = Body("Player", Vector3.zero, TeamIndex.Player, player: true, facing: new Vector3(0f, 0f, 1f));
            var rig = New<CameraRigController>("Rig", Vector3.zero);
            rig.sceneCam = SceneCam;
            rig.hud = Hud;
            rig.target = Player.gameObject;
            // RuleTests clears this rig's HUD to check that the map hides without one.
            LocalUserManager.localUsersList.Add(new LocalUser { cameraRigController = rig, cachedBody = Player });
        }

        private GameObject Track(GameObject go) { objects.Add(go); return go; }

        protected T New<T>(string name, Vector3 position) where T : Component
        {
            var go = Track(new GameObject(name));
            go.transform.position = position;
            return go.AddComponent<T>();
        }

        protected CharacterBody Body(string name, Vector3 position, TeamIndex team, bool player = false, Vector3? facing = null)
        {
            var go = Track(new GameObject(name));
            go.transform.position = position;
            go.AddComponent<TeamComponent>().teamIndex = team;
            go.AddComponent<HealthComponent>();
            if (facing.HasValue) go.AddComponent<CharacterDirection>().forward = facing.Value;
            var body = go.AddComponent<CharacterBody>();
            body.isPlayerControlled = player;
            return body;
        }

        /// <summary>
        /// The default step is one 60 Hz frame; a longer step advances time-based refreshes such as
        /// the terrain rate.
        /// </summary>
        protected static void Frame(float deltaTime = 1f / 60f) => UnityEngine.Frame.Run(deltaTime);

        /// <summary>
        /// The key is down for exactly one frame.
        /// </summary>
        protected static void Press(KeyCode key)
        {
            Input.Press(key);
            Frame();
            Input.Release(key);
        }

        protected RectTransform Root => (RectTransform)Hud.mainContainer.transform.GetChild(0);

        protected RectTransform Part(string name) => (RectTransform)Children(Root).First(t => t.name == name);

        /// <summary>The active icons of one category's layer.</summary>
        protected List<RectTransform> Icons(Category category) =>
            Children(Children(Part("Icons")).First(t => t.name == category.ToString())).Where(t => t.gameObject.activeSelf).Cast<RectTransform>().ToList();

        /// <summary>
        /// Fails the test unless the category shows exactly one active icon.
        /// </summary>
        protected RectTransform Icon(Category category) => Assert.Single(Icons(category));

        protected static Image ImageOf(Transform t) => t.GetComponent<Image>();

        /// <summary>
        /// An icon's first child is its height arrow.
        /// </summary>
        protected static RectTransform Height(RectTransform icon) => (RectTransform)icon.GetChild(0);

        /// <summary>
        /// Yields children in sibling order.
        /// </summary>
        protected static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);

        /// <summary>Meters to map pixels at the default size, border and zoom: (260 / 2 - 3) / 70.</summary>
        protected const float PixelsPerMeter = 127f / 70f;

        public void Dispose()
        {
            // Also resets the event system and pre-render hook that some tests set.
            foreach (GameObject go in objects) UnityEngine.Object.Destroy(go);
            EventSystem.current = null;
            Camera.onPreRender = null;
        }
    }
}
