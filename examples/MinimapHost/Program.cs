// Does the hosts' part for the minimap plug-in: the loader loads it, the game builds a small scene,
// and the engine runs frames and presses keys. After each step it prints what the minimap's objects
// under the HUD hold.
using System;
using BepInEx;
using BepInEx.Bootstrap;
using Cartographer;
using RiskOfOptions;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

// The loader's part: the options menu is loaded, then the plug-in is added to an object.
Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
// Kept as a reference: Step compares each icon's sprite texture with it, to tell art loaded from
// this catalogue asset from shapes the plug-in makes.
var shrineIcon = new Texture2D(32, 32, TextureFormat.RGBA32, false);
// WaitForCompletion throws for a key the catalogue lacks, so the asset is placed here before the
// plug-in is added.
Addressables.Catalog["RoR2/Base/ShrineIcon.png"] = shrineIcon;
new GameObject("BepInEx_Manager").AddComponent<CartographerPlugin>();

// The game's part: a run, a HUD, a camera turned by 30 degrees and the local player's body.
new GameObject("Run").AddComponent<Run>();
var hud = new GameObject("HUD").AddComponent<HUD>();
hud.mainContainer = new GameObject("MainContainer", typeof(RectTransform));
var camera = new GameObject("Main Camera").AddComponent<Camera>();
// Pitch 35 and yaw 30 give, through the stub's forward, (sin 30·cos 35, −sin 35, cos 30·cos 35) ≈
// (0.41, −0.57, 0.71), a view turned 30 degrees from +z toward +x.
camera.transform.eulerAngles = new Vector3(35f, 30f, 0f);
// Spawn adds home to its offsets, but Body takes absolute positions, so the Body calls below add
// home themselves.
Vector3 home = new Vector3(100f, 10f, 50f);
CharacterBody player = Body("Commando", home, TeamIndex.Player, playerControlled: true, facing: new Vector3(1f, 0f, 0f));
var rig = new GameObject("CameraRig").AddComponent<CameraRigController>();
rig.sceneCam = camera;
rig.target = player.gameObject;
rig.hud = hud;
// GetFirstLocalUser returns this entry, the only one, which links the rig, camera, HUD and player
// body.
LocalUserManager.localUsersList.Add(new LocalUser { cameraRigController = rig, cachedBody = player });

Spawn<PurchaseInteraction>("Chest1", 10f, 0f, 20f).gameObject.AddComponent<ChestBehavior>();
Spawn<PurchaseInteraction>("Chest2", -15f, 0f, 10f);
Spawn<PurchaseInteraction>("ShrineChance", 0f, 0f, -25f).isShrine = true;
Spawn<PurchaseInteraction>("Duplicator", 30f, 0f, 0f);
// Offset 40 up puts this chest at height 50, which is 40 above the player.
Spawn<PurchaseInteraction>("LunarChest", -5f, 40f, -5f);
// Offset (400, 0, 300) puts the teleporter 500 units from the player across the ground.
Spawn<TeleporterInteraction>("Teleporter1", 400f, 0f, 300f);
Spawn<BarrelInteraction>("Barrel1", 5f, 0f, 5f).Networkopened = true;
// The catalogue starts empty, so Add returns index 0 and the pickup points at this definition.
Spawn<GenericPickupController>("GenericPickup", -20f, 0f, -20f).pickup.pickupIndex = PickupCatalog.Add(new PickupDef { baseColor = new Color(0.5f, 0.9f, 0.3f) });
Spawn<GenericInteraction>("PortalShop", 0f, 0f, 45f);
Body("Lemurian", home + new Vector3(12f, 0f, -8f), TeamIndex.Monster);
Body("StoneTitan", home + new Vector3(-30f, 2f, 25f), TeamIndex.Monster).isBoss = true;
Body("Drone", home + new Vector3(3f, 1f, 3f), TeamIndex.Player);
Body("Friend", home + new Vector3(-10f, 0f, -10f), TeamIndex.Player, playerControlled: true, facing: new Vector3(0f, 0f, -1f));
Body("Beetle (neutral)", home + new Vector3(8f, 0f, 8f), TeamIndex.Neutral);

// The engine's part: frames, and keys pressed between them.
Step("a plain frame", KeyCode.None);
Step("Expand (M)", KeyCode.M);
Step("Zoom In (=)", KeyCode.Equals);
Step("Toggle (N)", KeyCode.N);

// Awake runs inside AddComponent, so the RoR2 stubs have already joined their instance lists when
// this returns.
T Spawn<T>(string name, float x, float y, float z) where T : MonoBehaviour
{
    var go = new GameObject(name);
    go.transform.position = home + new Vector3(x, y, z);
    return go.AddComponent<T>();
}

// facing is used only for player-controlled bodies; the others get no CharacterDirection, so their
// characterDirection is null.
CharacterBody Body(string name, Vector3 position, TeamIndex team, bool playerControlled = false, Vector3 facing = default)
{
    var go = new GameObject(name);
    go.transform.position = position;
    go.AddComponent<TeamComponent>().teamIndex = team;
    go.AddComponent<HealthComponent>();
    if (playerControlled) go.AddComponent<CharacterDirection>().forward = facing;
    var body = go.AddComponent<CharacterBody>();
    body.isPlayerControlled = playerControlled;
    return body;
}

void Step(string title, KeyCode key)
{
    // Press makes GetKeyDown true until Frame.Run ends the frame and clears it, and Release then
    // drops the hold.
    if (key != KeyCode.None) Input.Press(key);
    Frame.Run(1f / 30f);
    if (key != KeyCode.None) Input.Release(key);

    Console.WriteLine($"== after {title}");
    // Child gives null when no such object exists, so the minimap root must already sit under
    // MainContainer or the next line throws.
    var root = (RectTransform)Child(hud.mainContainer.transform, "Cartographer Minimap");
    if (!root.gameObject.activeSelf)
    {
        Console.WriteLine("map: hidden");
        return;
    }
    Console.WriteLine($"map: anchor {root.anchorMin} position {root.anchoredPosition} size {root.sizeDelta}");
    // Icons holds one child per layer, and each layer holds icon objects; inactive icons are not
    // listed.
    Transform icons = Child(root, "Icons");
    for (int i = 0; i < icons.childCount; i++)
    {
        Transform layer = icons.GetChild(i);
        for (int j = 0; j < layer.childCount; j++)
        {
            var icon = (RectTransform)layer.GetChild(j);
            if (!icon.gameObject.activeSelf) continue;
            var image = icon.GetComponent<Image>();
            string art = image.sprite.texture == shrineIcon ? "game icon" : "baked shape";
            // Each active icon must have a child named Height, and that child's active state alone
            // decides the height-arrow note.
            string height = Child(icon, "Height").gameObject.activeSelf ? ", height arrow" : "";
            Console.WriteLine($"  {layer.name,-14} at {icon.anchoredPosition} size {icon.sizeDelta.x:0.0} {image.color} {art}{height}");
        }
    }
    Console.WriteLine($"player arrow: angle {Child(root, "Player").localEulerAngles.z:0.0}");
    Console.WriteLine($"north marker: {((RectTransform)Child(root, "North")).anchoredPosition}");
    var terrain = GameObject.Find("Cartographer Terrain Camera").GetComponent<Camera>();
    Console.WriteLine($"terrain camera: at {terrain.transform.position} fov {terrain.fieldOfView:0.00} clip {terrain.nearClipPlane:0}-{terrain.farClipPlane:0} texture {terrain.targetTexture.width}px");
    Console.WriteLine($"options menu: {ModSettingsManager.Options.Count} options");
}

// Looks only at direct children, in order, and returns the first whose name matches exactly, or
// null.
static Transform Child(Transform parent, string name)
{
    for (int i = 0; i < parent.childCount; i++)
        if (parent.GetChild(i).name == name) return parent.GetChild(i);
    return null;
}
