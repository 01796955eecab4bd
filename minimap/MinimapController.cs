/*
 * Runs the minimap each frame. Update reads hotkeys to toggle the map, switch between the small
 * and expanded modes, and step the active zoom. LateUpdate then finds the local player's camera
 * rig and HUD, rebuilds the view when that HUD changes, ticks the tracker, renders terrain if
 * enabled, and hands everything to the view. A missing run, camera or HUD piece hides the view
 * instead.
 */
using BepInEx.Configuration;
using RoR2;
using RoR2.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace Cartographer
{
    /// <summary>
    /// Owns the minimap widget and drives it once per frame, after the game has finished
    /// moving bodies and the camera.
    /// </summary>
    internal sealed class MinimapController : MonoBehaviour
    {
        private const float ZoomStep = 1.25f;

        private readonly ObjectTracker tracker = new ObjectTracker();
        private readonly TerrainRenderer terrain = new TerrainRenderer();

        private MinimapView view;
        private HUD viewHud;
        /// <summary>
        /// The mode is not saved and not reset when the map hides, so it carries over until it is
        /// toggled again.
        /// </summary>
        private bool expanded;

        private void Update()
        {
            // Don't steal keys while someone is typing in chat, the console, or a text box.
            if (IsTyping())
            {
                return;
            }

            if (Pressed(MinimapConfig.ToggleKey.Value))
            {
                MinimapConfig.Enabled.Value = !MinimapConfig.Enabled.Value;
            }

            // Expanding is ignored while the map is disabled. The toggle key was applied just
            // above, so pressing both keys in one frame enables the map and expands it.
            if (Pressed(MinimapConfig.ExpandKey.Value) && MinimapConfig.Enabled.Value)
            {
                expanded = !expanded;
            }

            ConfigEntry<float> target = expanded ? MinimapConfig.ExpandedZoom : MinimapConfig.Zoom;

            if (Pressed(MinimapConfig.ZoomInKey.Value))
            {
                // Dividing by ZoomStep zooms in, so 70 becomes 56; zooming out multiplies, so 70
                // becomes 87.5. At the floor, 15 / 1.25 = 12 is clamped back to 15.
                SetZoom(target, target.Value / ZoomStep);
            }

            if (Pressed(MinimapConfig.ZoomOutKey.Value))
            {
                SetZoom(target, target.Value * ZoomStep);
            }
        }

        private static bool Pressed(KeyboardShortcut shortcut)
        {
            if (shortcut.MainKey == KeyCode.None || !Input.GetKeyDown(shortcut.MainKey))
            {
                return false;
            }

            // Holding extra keys beyond the listed modifiers doesn't block the shortcut.
            foreach (KeyCode modifier in shortcut.Modifiers)
            {
                if (!Input.GetKey(modifier))
                {
                    return false;
                }
            }

            return true;
        }

        private void LateUpdate()
        {
            if (!MinimapConfig.Enabled.Value || !Run.instance)
            {
                Hide();
                return;
            }

            LocalUser localUser = LocalUserManager.GetFirstLocalUser();
            CameraRigController cameraRig = localUser?.cameraRigController;
            HUD hud = cameraRig ? cameraRig.hud : null;

            if (!cameraRig || !hud || !hud.mainContainer || !cameraRig.sceneCam)
            {
                Hide();
                return;
            }

            // Rebuild if the HUD changed out from under us (new run, view change).
            if (view == null || !view.IsAlive || viewHud != hud)
            {
                // The old widget is torn down before a new one is built on the current HUD's main
                // container.
                view?.Destroy();
                GameIcons.Preload();
                view = new MinimapView(hud.mainContainer.transform);
                viewHud = hud;
            }

            tracker.Tick();

            CharacterBody body = localUser.cachedBody;
            // When there is no body, the position falls back to the camera target, and then to the
            // camera itself.
            Vector3 position = body ? body.footPosition : (cameraRig.target ? cameraRig.target.transform.position : cameraRig.sceneCam.transform.position);
            float yaw = cameraRig.sceneCam.transform.eulerAngles.y;
            // The terrain gets 0 when the map doesn't rotate, while the view always receives the
            // raw camera yaw.
            float northYaw = MinimapConfig.RotateWithCamera.Value ? yaw : 0f;
            float zoom = expanded ? MinimapConfig.ExpandedZoom.Value : MinimapConfig.Zoom.Value;

            Texture terrainTexture = null;
            if (MinimapConfig.ShowTerrain.Value)
            {
                int resolution = MinimapConfig.TerrainResolution.Value * (expanded ? 2 : 1);
                // Unscaled delta time ties the refresh rate to real time, even when game time is
                // slowed or paused.
                terrain.Render(position, northYaw, zoom, resolution, Time.unscaledDeltaTime);
                terrainTexture = terrain.Texture;
            }

            view.SetVisible(true);
            view.Render(position, yaw, body, tracker.Objects, expanded, terrainTexture);
        }

        private void Hide()
        {
            view?.SetVisible(false);

            // Tracked objects are dropped only when no run exists, so hiding the map mid-run keeps
            // them for when it returns.
            if (!Run.instance)
            {
                tracker.Clear();
            }
        }

        private void OnDestroy()
        {
            view?.Destroy();
            terrain.Dispose();
        }

        private static void SetZoom(ConfigEntry<float> entry, float value)
        {
            entry.Value = Mathf.Clamp(value, MinimapConfig.MinZoom, MinimapConfig.MaxZoom);
        }

        private static bool IsTyping()
        {
            if (ChatBox.instance && ChatBox.instance.showInput)
            {
                return true;
            }

            // Any existing console window counts as typing, whether or not its input is focused.
            if (ConsoleWindow.instance)
            {
                return true;
            }

            GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            return selected && (selected.GetComponent<TMP_InputField>() || selected.GetComponent<InputField>());
        }
    }
}
