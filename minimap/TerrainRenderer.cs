using System;
using RoR2;
using UnityEngine;

namespace Cartographer;

/// <summary>
/// Renders the stage geometry into a small texture. A perspective camera sits high above the
/// anchor and looks straight down. Its clip planes limit it to a slab of the world, from a
/// configurable height above the anchor down to a configurable depth below it. Only world-layer
/// geometry is rendered, so units, props and effects stay off the terrain image.
/// </summary>
internal sealed class TerrainRenderer
{
    /// <summary>Height the camera sits above its anchor point. The ceiling and depth clip planes
    /// are measured from here.</summary>
    private const float CameraAltitude = 1500f;

    private Camera camera;
    private RenderTexture cameraTarget;
    /// <summary>What the minimap actually displays. When an opaque-output material is available,
    /// the camera renders into <see cref="cameraTarget"/> and <see cref="output"/> is rebuilt on
    /// every render by blitting through that material. Null when no such material was found; the
    /// minimap then displays <see cref="cameraTarget"/> directly.</summary>
    private RenderTexture output;
    private Material opaqueBlit;
    private bool triedOpaqueBlit;
    private float timeUntilRender;

    /// <summary>The render-texture the minimap should display: the blitted output when it
    /// exists, otherwise the raw camera target.</summary>
    public Texture Texture => output ? output : cameraTarget;

    /// <summary>Re-renders the terrain around <paramref name="center"/>, rotated <paramref name="yaw"/>
    /// degrees, with a view reaching <paramref name="zoom"/> units from the centre at the anchor's
    /// height, at <paramref name="resolution"/> px.
    /// Reuses the previous image if it was rendered less than one frame of
    /// <see cref="MinimapConfig.TerrainFps"/> ago.</summary>
    public void Render(Vector3 center, float yaw, float zoom, int resolution, float deltaTime)
    {
        // Clamping TerrainFps to at least 1 keeps zero or negative settings from dividing by zero.
        // At 20 fps the interval is 0.05 s.
        float minInterval = 1f / Mathf.Max(1, MinimapConfig.TerrainFps.Value);
        timeUntilRender -= deltaTime;
        // A missing cameraTarget forces a render, so the first call and the first call after
        // Dispose never return early.
        if (timeUntilRender > 0f && cameraTarget)
        {
            return;
        }
        // Adding the interval to the overshoot keeps the average rate at TerrainFps: -0.01 + 0.05
        // gives 0.04. The clamp at 0 stops a long stall from building up a backlog of back-to-back
        // renders.
        timeUntilRender = Mathf.Max(timeUntilRender + minInterval, 0f);

        EnsureResources(resolution);

        float ceiling = MinimapConfig.TerrainCeiling.Value;
        float depth = MinimapConfig.TerrainDepth.Value;

        Transform t = camera.transform;
        t.position = center + Vector3.up * CameraAltitude;
        // A pitch of 90 looks straight down. The yaw turns the image so that it follows the given
        // heading.
        t.rotation = Quaternion.Euler(90f, yaw, 0f);
        // Geometry more than the ceiling above the anchor is clipped: a ceiling of 50 gives a near
        // plane at 1450. The 0.3 floor keeps the near plane positive when the ceiling reaches or
        // exceeds CameraAltitude.
        camera.nearClipPlane = Mathf.Max(0.3f, CameraAltitude - ceiling);
        camera.farClipPlane = CameraAltitude + depth;
        // At the anchor's height the view reaches zoom units either side. A zoom of 150 gives
        // 2·atan(0.1), about 11.4°. Because the aspect is 1, the horizontal span is the same.
        camera.fieldOfView = 2f * Mathf.Atan(zoom / CameraAltitude) * Mathf.Rad2Deg;
        camera.cullingMask = RoR2.LayerIndex.world.mask;

        // Fog and shadows are turned off only for this render and restored in a finally block,
        // so a failed render can't leave the game's own rendering settings changed.
        bool fogWas = RenderSettings.fog;
        float shadowDistWas = QualitySettings.shadowDistance;
        try
        {
            RenderSettings.fog = false;
            QualitySettings.shadowDistance = 0f;
            camera.Render();
        }
        catch (Exception e)
        {
            // A failed render is only logged. The previous image stays on display, and the next
            // attempt waits a full interval.
            CartographerPlugin.Log.LogWarning($"Terrain render failed: {e.Message}");
        }
        finally
        {
            RenderSettings.fog = fogWas;
            QualitySettings.shadowDistance = shadowDistWas;
        }

        // This runs after Render, so output always mirrors the newest camera image.
        if (output && opaqueBlit)
        {
            Graphics.Blit(cameraTarget, output, opaqueBlit);
        }
    }

    /// <param name="resolution">Texture size in pixels, clamped to 32..2048. The textures are
    /// recreated whenever the size changes.</param>
    private void EnsureResources(int resolution)
    {
        resolution = Mathf.Clamp(resolution, 32, 2048);

        if (!camera)
        {
            GameObject go = new GameObject("Cartographer Terrain Camera");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.hideFlags = HideFlags.HideAndDontSave;

            camera = go.AddComponent<Camera>();
            // The camera is disabled so that Unity never renders it on its own. Images come only
            // from the explicit Render call.
            camera.enabled = false;
            camera.clearFlags = CameraClearFlags.SolidColor;
            // Fully transparent rather than opaque-black, so empty space stays see-through.
            camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
            camera.orthographic = false;
            // The textures are always square, so an aspect of 1 keeps the field of view equal on
            // both axes.
            camera.aspect = 1f;
            camera.allowHDR = false;
            camera.allowMSAA = false;
            camera.useOcclusionCulling = false;
            camera.renderingPath = RenderingPath.DeferredShading;
            camera.depth = -100f;
        }

        // The shader lookup happens once only. If it fails, output stays null for this instance's
        // lifetime.
        if (!triedOpaqueBlit)
        {
            triedOpaqueBlit = true;
            Shader sh = Shader.Find("Unlit/Texture");
            if (sh)
            {
                opaqueBlit = new Material(sh)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
            }
            else
            {
                CartographerPlugin.Log.LogInfo("Unlit/Texture shader not found; terrain alpha is used as-is.");
            }
        }

        // Checking only the width is enough because both textures are always square.
        if (!cameraTarget || cameraTarget.width != resolution)
        {
            Release(ref cameraTarget);
            Release(ref output);

            // The camera target needs a depth buffer for depth testing. Output is only a blit
            // destination, so it has none.
            cameraTarget = NewTexture(resolution, depth: 24);
            if (opaqueBlit)
            {
                output = NewTexture(resolution, depth: 0);
            }
            // The camera has to be pointed at the new texture, or it would keep rendering into the
            // destroyed one.
            camera.targetTexture = cameraTarget;
        }
    }

    private static RenderTexture NewTexture(int resolution, int depth)
    {
        RenderTexture rt = new RenderTexture(resolution, resolution, depth, RenderTextureFormat.ARGB32)
        {
            name = "Cartographer Terrain",
            filterMode = FilterMode.Bilinear,
            wrapMode = TextureWrapMode.Clamp,
            antiAliasing = 1,
            hideFlags = HideFlags.HideAndDontSave,
        };
        rt.Create();
        return rt;
    }

    private static void Release(ref RenderTexture rt)
    {
        if (!rt)
        {
            return;
        }

        rt.Release();
        UnityEngine.Object.Destroy(rt);
        // Nulling the field makes the Texture property and the size check treat the texture as
        // gone.
        rt = null;
    }

    /// <summary>
    /// Calling Render again after this rebuilds the camera and textures. The opaqueBlit material
    /// and the one-time shader lookup survive.
    /// </summary>
    public void Dispose()
    {
        if (camera)
        {
            UnityEngine.Object.Destroy(camera.gameObject);
        }
        camera = null;

        Release(ref cameraTarget);
        Release(ref output);
    }
}
