/*
 * Builds tintable white sprites at runtime by sampling a signed distance function at each texel
 * (negative inside, positive outside) and turning it into alpha coverage. Icon, Mask and Arrow
 * each bake on first use and keep the result in static fields. Box, Polygon and Star return
 * distances in a sample space where shapes roughly fill [-1, 1], and Bake maps that space onto the
 * texture grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cartographer
{
    /// <summary>
    /// Icon and mask sprites baked on the CPU from signed-distance functions, so edges are
    /// anti-aliased at any size. The square mask is a tiny solid texture.
    /// </summary>
    internal static class IconSprites
    {
        private const int IconResolution = 64;
        private const int MaskResolution = 256;

        private static readonly Dictionary<IconShape, Sprite> icons = new Dictionary<IconShape, Sprite>();

        private static Sprite circleMask;
        private static Sprite squareMask;
        private static Sprite arrow;

        public static Sprite Icon(IconShape shape)
        {
            // The !sprite test also catches a cached Sprite that Unity has destroyed, so such an
            // entry is baked again rather than returned.
            if (!icons.TryGetValue(shape, out Sprite sprite) || !sprite)
            {
                sprite = Bake(IconResolution, 0.18f, p => Sdf(shape, p));
                icons[shape] = sprite;
            }

            return sprite;
        }

        public static Sprite Mask(MapShape shape)
        {
            if (shape == MapShape.Circle)
            {
                if (!circleMask)
                {
                    circleMask = Bake(MaskResolution, 0f, p => p.magnitude - 1f);
                }

                return circleMask;
            }

            if (!squareMask)
            {
                // A constant distance of -1 is deep inside everywhere. With size 8, pixel is 0.25,
                // so fill = 0.5 + 4, clamped to 1, and every texel is opaque white.
                squareMask = Bake(8, 0f, p => -1f);
            }

            return squareMask;
        }

        public static Sprite Arrow()
        {
            if (!arrow)
            {
                // The vertices run tip at the top, left barb, inner notch, right barb, with +y
                // toward the top of the texture.
                arrow = Bake(IconResolution, 0.14f, p => Polygon(p, new Vector2(0f, 0.95f), new Vector2(-0.7f, -0.75f), new Vector2(0f, -0.4f), new Vector2(0.7f, -0.75f)));
            }

            return arrow;
        }

        private static float Sdf(IconShape shape, Vector2 p)
        {
            switch (shape)
            {
                case IconShape.Square:
                    return Box(p, new Vector2(0.75f, 0.75f));
                case IconShape.Diamond:
                    // Scaling the L1 excess by 1/sqrt(2) turns it into the perpendicular distance
                    // to the diamond's sloped edges; 0.9 is the tip radius.
                    return (Mathf.Abs(p.x) + Mathf.Abs(p.y) - 0.9f) * 0.7071f;
                case IconShape.Triangle:
                    return Polygon(p, new Vector2(0f, 0.85f), new Vector2(-0.8f, -0.7f), new Vector2(0.8f, -0.7f));
                case IconShape.Ring:
                    return Mathf.Abs(p.magnitude - 0.62f) - 0.2f;
                case IconShape.Star:
                    return Star(p, 0.9f, 0.45f);
                case IconShape.Cross:
                    return Mathf.Min(Box(p, new Vector2(0.8f, 0.26f)), Box(p, new Vector2(0.26f, 0.8f)));
                default:
                    return p.magnitude - 0.8f;
            }
        }

        // Coverage goes into alpha; color is white for the fill and darker on the optional
        // outline ring, so the sprite can be tinted by the image color.
        private static Sprite Bake(int size, float outline, Func<Vector2, float> sdf)
        {
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave,
            };

            var pixels = new Color32[size * size];

            // Sample space is [-1, 1], widened by the outline so it still fits in the texture.
            float widen = 1f + outline;
            // This is the width of one texel in sample units, used as the anti-aliasing ramp. For
            // size 64 and outline 0.18, widen is 1.18 and pixel is about 0.0369, so fill falls
            // from 1 to 0 as distance goes from -0.018 to +0.018.
            float pixel = (2f / size) * widen;

            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    Vector2 p = new Vector2((x + 0.5f) / size * 2f - 1f, (y + 0.5f) / size * 2f - 1f) * widen;
                    float distance = sdf(p);
                    float fill = Mathf.Clamp01(0.5f - distance / pixel);
                    float edge = outline > 0f ? Mathf.Clamp01(0.5f - (distance - outline) / pixel) : 0f;
                    // The outline band extends outline units past the shape edge at 90% alpha.
                    // Grey is fill divided by coverage, so interior texels are white, texels only
                    // in the band are black, and blended edges fall in between.
                    float coverage = Mathf.Max(fill, edge * 0.9f);
                    byte grey = (byte)(Mathf.Clamp01(coverage > 0f ? fill / Mathf.Max(coverage, 0.0001f) : 0f) * 255f);

                    pixels[y * size + x] = new Color32(grey, grey, grey, (byte)(coverage * 255f));
                }
            }

            texture.SetPixels32(pixels);
            texture.Apply(updateMipmaps: false, makeNoLongerReadable: true);

            var sprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
            sprite.hideFlags = HideFlags.HideAndDontSave;
            return sprite;
        }

        private static float Box(Vector2 p, Vector2 b)
        {
            var d = new Vector2(Mathf.Abs(p.x) - b.x, Mathf.Abs(p.y) - b.y);
            // Outside the box this is the distance to the nearest side or corner. Inside, the
            // first term is zero and the min term gives the negative distance to the nearest side.
            return Vector2.Max(d, Vector2.zero).magnitude + Mathf.Min(Mathf.Max(d.x, d.y), 0f);
        }

        // Signed distance to a closed polygon; the sign flips by crossing parity.
        private static float Polygon(Vector2 p, params Vector2[] v)
        {
            float d = Vector2.Dot(p - v[0], p - v[0]);
            float s = 1f;

            for (int i = 0, j = v.Length - 1; i < v.Length; j = i, i++)
            {
                Vector2 e = v[j] - v[i];
                Vector2 w = p - v[i];
                Vector2 b = w - e * Mathf.Clamp01(Vector2.Dot(w, e) / Vector2.Dot(e, e));
                d = Mathf.Min(d, Vector2.Dot(b, b));

                bool c1 = p.y >= v[i].y;
                bool c2 = p.y < v[j].y;
                // c1, c2 and c3 test whether the edge straddles p's height and which side of the
                // edge p lies on. The sign flips on each crossing, so an odd count leaves the
                // result negative, meaning inside.
                bool c3 = e.x * w.y > e.y * w.x;
                if ((c1 && c2 && c3) || (!c1 && !c2 && !c3))
                {
                    s = -s;
                }
            }

            return s * Mathf.Sqrt(d);
        }

        // Five-pointed star distance.
        private static float Star(Vector2 p, float r, float rf)
        {
            var k1 = new Vector2(0.809017f, -0.58778524f);   // (cos(pi / 5), -sin(pi / 5))
            var k2 = new Vector2(-k1.x, k1.y);

            p.x = Mathf.Abs(p.x);
            // The abs calls and the two reflections fold p into a single wedge of the star, so one
            // edge segment stands for all ten.
            p -= 2f * Mathf.Max(Vector2.Dot(k1, p), 0f) * k1;
            p -= 2f * Mathf.Max(Vector2.Dot(k2, p), 0f) * k2;
            p.x = Mathf.Abs(p.x);
            p.y -= r;

            var ba = rf * new Vector2(-k1.y, k1.x) - new Vector2(0f, 1f);
            // After p.y -= r the outer tip sits at the origin. h is p's projection onto the edge
            // vector ba, clamped to [0, r], and the cross-product sign decides inside or outside.
            float h = Mathf.Clamp(Vector2.Dot(p, ba) / Vector2.Dot(ba, ba), 0f, r);
            return (p - ba * h).magnitude * Mathf.Sign(p.y * ba.x - p.x * ba.y);
        }
    }
}
