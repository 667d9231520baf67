/*
 * Keeps a coloring picture in a Texture2D shown through parent.image, with a CPU copy of its
 * pixels in colors. Solid, gradient and texture fills rewrite colors for every pixel of one zone
 * mark and flag an upload that UpdateImage performs later. Pastel strokes instead run the
 * "Coloring/Pastel" material through Graphics.Blit and read the result straight back into the
 * texture, leaving colors stale until a later read-back. SetParent must come before Prepare, which
 * builds the picture, the zone-reference texture and the material, and only then sets the ready
 * flag that every public operation checks.
 */
using ArtColoringBook.Coloring.Palettes;
using System.Collections.Generic;
using UnityEngine;

namespace ArtColoringBook.Coloring {
    public class RenderTextureProcessor : ITextureProcessor {
        protected MapBuilder mapBuilder;
        /// <summary>
        /// Row-major copy of the picture, one entry per map cell, indexed in step with
        /// mapBuilder.map.map; the CPU fills edit only this array.
        /// </summary>
        protected Color[] colors;
        protected TextureProcessor parent;
        protected Material pastelMat;
        
        /// <summary>
        /// Set only at the end of Prepare; until then Clear and all Fill overloads return without
        /// doing anything.
        /// </summary>
        private bool _ready = false;
        /// <summary>
        /// Time of the last fill or upload; UpdateImage measures its delays from here.
        /// </summary>
        private float prevTime;
        /// <summary>
        /// True when colors holds CPU fill changes not yet uploaded to the texture.
        /// </summary>
        private bool pending;
        /// <summary>
        /// True when a pastel blit changed the texture after colors was last read from it.
        /// </summary>
        private bool colorsPending;

        public RenderTextureProcessor() { }

        public bool IsReady() {
            return _ready;
        }

        public void SetParent(TextureProcessor prnt) {
            parent = prnt;
        }

        /// <summary>
        /// A non-null progress becomes the starting picture; it needs at least map width times
        /// height pixels, because every index of colors is also used on the map and on the
        /// reference pixels.
        /// </summary>
        public void Prepare(MapBuilder builder, Texture2D progress = null) {
            mapBuilder = builder;
            Texture2D picture = new Texture2D(mapBuilder.map.width, mapBuilder.map.height);
            if (progress == null) {
                colors = picture.GetPixels();
                for (int i = 0; i < colors.Length; i++) {
                    colors[i] = Color.white;
                }
            } else {
                colors = progress.GetPixels();
            }
            Texture2D t;
            t = new Texture2D(mapBuilder.map.width, mapBuilder.map.height, TextureFormat.ARGB32, false);
            Color[] tc = t.GetPixels();
            // Caches the encoded color per mark, so each distinct mark is split into digits only
            // once.
            Dictionary<int, Color> dict = new Dictionary<int, Color>();
            for (int i = 0; i < colors.Length; i++) {
                if (progress == null) {
                    colors[i] = Color.white;
                }
                int mark = mapBuilder.map.map[i];
                if (!dict.ContainsKey(mark)) {
                    // Splits a zone mark into three channels of two digits each for the _Ref
                    // texture: for mark = 120345, r0 = 12, r1 = 3, r2 = 45.
                    float r0 = Mathf.FloorToInt(mark / 10000.0f);
                    float r1 = Mathf.FloorToInt((mark - r0 * 10000) / 100.0f);
                    float r2 = mark - r0 * 10000 - r1 * 100;
                    // Blue holds the top two digits and red the lowest, each scaled by 1/100; in
                    // the example, 45 becomes red 0.45.
                    tc[i] = new Color(r2 / 100f, r1 / 100f, r0 / 100f);
                    dict.Add(mark, tc[i]);
                } else {
                    tc[i] = dict[mark];
                }
            }
            t.SetPixels(tc);
            t.Apply();
            picture.SetPixels(colors);
            picture.Apply();
            // One material is shared by all pastel strokes and reconfigured before each blit.
            pastelMat = new Material(Shader.Find("Coloring/Pastel"));
            pastelMat.SetTexture("_Ref", t);
            pastelMat.SetFloat("_MainTexWidth", t.width);
            pastelMat.SetFloat("_MainTexHeight", t.height);
            // The new picture replaces whatever the image showed; GetTexture casts it back, so the
            // image must keep holding a Texture2D.
            parent.image.texture = picture;
            _ready = true;
        }

        public void OnDestroy() {
        }

        /// <summary>
        /// Resets the map builder and whitens every pixel, uploading at once rather than through
        /// the pending flag.
        /// </summary>
        public void Clear() {
            if (!IsReady())
                return;
            mapBuilder.Clear();
            Texture2D t = GetTexture();
            Color w = Color.white;
            for (int i = 0; i < colors.Length; i++) {
                colors[i] = w;
            }
            t.SetPixels(colors);
            t.Apply();
        }

        public int GetWidth() {
            return GetTexture().width;
        }

        public int GetHeight() {
            return GetTexture().height;
        }

        public Texture2D GetTexture() {
            return (Texture2D) parent.image.texture;
        }

        /// <summary>
        /// index is a zone mark from the map. A default fill clears the zone in the map builder,
        /// other non-pastel fills record it there, and pastel leaves the map builder untouched.
        /// </summary>
        public void Fill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            if (!IsReady())
                return;
            // Pixels a stroke drew since the last read-back are taken first, so this fill does
            // not upload stale colors over them.
            if (colorsPending) {
                colors = GetTexture().GetPixels();
                colorsPending = false;
            }
            if (fillType.IsEqual(FillType.Default)) {
                mapBuilder.Clear(index);
            } else {
                if (fillType.Type != SampleType.PASTEL)
                    mapBuilder.Fill(index, fillType);
            }
            prevTime = Time.realtimeSinceStartup;
            switch (fillType.Type) {
                // CPU fills only set pending; the texture changes on the next UpdateImage.
                case SampleType.FILL: { ColorFill(fillType, index, hit, prevHit); pending = true; break; }
                case SampleType.GRADIENT_FILL: { GradientFill(fillType, index, hit, prevHit); pending = true; break; }
                case SampleType.TEXTURE_FILL: { TextureFill(fillType, index, hit, prevHit); pending = true; break; }
                // Pastel has already written the texture, so colors is flagged stale instead.
                case SampleType.PASTEL: { PastelFill(fillType, hit, prevHit); colorsPending = true; break; }
            }
        }

        /// <summary>
        /// Every entry is drawn as a pastel stroke through the batched blit chain.
        /// </summary>
        public void Fill(FillType[] fillTypes, Vector2[] hits, int[] indexes) {
            if (!IsReady())
                return;
            prevTime = Time.realtimeSinceStartup;
            PastelFill(fillTypes, hits);
            colorsPending = true;
        }

        public void Fill(FillType fillType, Vector2 hit, Vector2 prevHit) {
            if (!IsReady())
                return;
            // The hit is truncated to whole pixels to look up the zone under it.
            Fill(fillType, mapBuilder.GetZoneMark((int) hit.x, (int) hit.y), hit, prevHit);
        }

        protected void ColorFill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            for (int i = 0; i < colors.Length; i++) {
                if (mapBuilder.map.map[i] == index) {
                    // Evaluate is called once per pixel of the zone; an index absent from the map
                    // changes nothing.
                    colors[i] = fillType.Evaluate();
                }
            }
        }

        protected void GradientFill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            int d = 0;
            int zc = mapBuilder.GetZoneCount(index);
            for (int i = 0; i < colors.Length; i++) {
                if (mapBuilder.map.map[i] == index) {
                    // d counts zone pixels in scan order, so with zc = 4 the four pixels get 0.25,
                    // 0.5, 0.75 and 1.
                    d++;
                    colors[i] = fillType.Evaluate(d / (float) zc);
                }
            }
        }

        protected void TextureFill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            Texture2D texture = GetTexture();
            int w = texture.width;
            for (int i = 0; i < colors.Length; i++) {
                if (mapBuilder.map.map[i] == index) {
                    // Row-major split: y is the row, x the column. With w = 512, i = 1030 gives y
                    // = 2, x = 6.
                    int y = i / w;
                    int x = i - y * w;
                    colors[i] = fillType.Evaluate(x, y);
                }
            }
        }

        /// <summary>
        /// Only pastel returns a material; any other type logs and returns null.
        /// </summary>
        protected Material GetMaterial(FillType fillType, Vector2 hit, Vector2 prevHit, Vector2 refHit, int index = 0) {
            Texture2D texture = GetTexture();
            switch (fillType.Type) {
                case SampleType.PASTEL: {
                    Debug.Log("PASTEL");
                    Debug.Log("From " + prevHit + " to " + hit);
                    PastelImpl impl = (PastelImpl) fillType.GetImpl();
                    Texture2D stamp = impl.GetTexture();
                    // The zone point is passed normalized to 0..1, while the From and To points
                    // stay in pixels.
                    pastelMat.SetFloat("_ZoneX", refHit.x / texture.width);
                    pastelMat.SetFloat("_ZoneY", refHit.y / texture.height);
                    pastelMat.SetFloat("_FromX", hit.x);
                    pastelMat.SetFloat("_FromY", hit.y);
                    // A previous hit of (-1, -1) means a single dab, so the segment ends where it
                    // starts.
                    if (prevHit.x < 0 && prevHit.y < 0) {
                        pastelMat.SetFloat("_ToX", hit.x);
                        pastelMat.SetFloat("_ToY", hit.y);
                    } else {
                        pastelMat.SetFloat("_ToX", prevHit.x);
                        pastelMat.SetFloat("_ToY", prevHit.y);
                    }
                    pastelMat.SetTexture("_Source", texture);
                    pastelMat.SetFloat("_MainTexWidth", texture.width);
                    pastelMat.SetFloat("_MainTexHeight", texture.height);
                    pastelMat.SetTexture("_Texture", stamp);
                    pastelMat.SetFloat("_TextureWidth", stamp.width);
                    pastelMat.SetFloat("_TextureHeight", stamp.height);
                    return pastelMat;
                }
            }
            Debug.Log("NONE");
            return null;
        }

        /// <summary>
        /// fillTypes must be at least as long as hits, and its first entry must not be null. A null
        /// entry later on breaks the stroke: the next hit starts a new segment and becomes the
        /// reference point without being drawn. Fewer than two entries fall back to the single
        /// pastel path or do nothing.
        /// </summary>
        protected void PastelFill(FillType[] fillTypes, Vector2[] hits) {
            if (fillTypes.Length < 2) {
                if (fillTypes.Length < 1)
                    return;
                PastelFill(fillTypes[0], hits[0], new Vector2(-1, -1));
                return;
            }
            // refHit stays hits[0] for every segment until a null entry breaks the stroke.
            bool isStart = true;
            Vector2 refHit = hits[0];
            RenderTexture renderTexture = RenderTexture.GetTemporary(mapBuilder.map.width, mapBuilder.map.height, 0, RenderTextureFormat.Default);
            for (int i = 0; i < hits.Length; i++) {
                FillType fillType = fillTypes[i];
                if (i == 0) {
                    // The first blit seeds the working render texture with the current picture,
                    // draws the first hit alone and sets the reference zone from it.
                    Graphics.Blit(GetTexture(), renderTexture, GetMaterial(fillType, hits[i], new Vector2(-1, -1), hits[i], mapBuilder.GetZoneMark((int) hits[i].x, (int) hits[i].y)));
                    isStart = false;
                    continue;
                } else if (fillType == null) {
                    isStart = true;
                    continue;
                } else {
                    Vector2 hit = hits[i];
                    if (isStart) {
                        refHit = hit;
                        isStart = false;
                    } else {
                        Vector2 prevHit = hits[i - 1];
                        // Each segment runs from the previous hit to this one.
                        Material material = GetMaterial(fillType, hit, prevHit, refHit);
                        
                        // Each blit writes a fresh temporary and the old one is released, so a
                        // blit never reads and writes the same target.
                        RenderTexture nextRenderTexture = RenderTexture.GetTemporary(mapBuilder.map.width, mapBuilder.map.height, 0, RenderTextureFormat.ARGB32);
                        Graphics.Blit(renderTexture, nextRenderTexture, material);
                        RenderTexture.ReleaseTemporary(renderTexture);
                        renderTexture = nextRenderTexture;
                    }
                }
            }
            Texture2D texture = GetTexture();
            // ReadPixels reads the active render target, which is the destination of the last
            // blit, so it copies the final result.
            texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            texture.Apply();
            // The active target is cleared before the temporary is released, so later rendering
            // does not go to a released texture.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(renderTexture);
        }

        protected void PastelFill(FillType fillType, Vector2 hit, Vector2 prevHit) {
            Texture2D texture = GetTexture();
            PastelImpl impl = (PastelImpl) fillType.GetImpl();
            Texture2D stamp = impl.GetTexture();
            // The reference zone comes from the pastel implementation's own Hit, not from the hit
            // argument.
            Vector2 refHit = impl.Hit;
            pastelMat.SetFloat("_ZoneX", refHit.x / texture.width);
            pastelMat.SetFloat("_ZoneY", refHit.y / texture.height);
            pastelMat.SetFloat("_FromX", hit.x);
            pastelMat.SetFloat("_FromY", hit.y);
            if (prevHit.x < 0 && prevHit.y < 0) {
                pastelMat.SetFloat("_ToX", hit.x);
                pastelMat.SetFloat("_ToY", hit.y);
            } else {
                pastelMat.SetFloat("_ToX", prevHit.x);
                pastelMat.SetFloat("_ToY", prevHit.y);
            }
            pastelMat.SetTexture("_Source", texture);
            pastelMat.SetFloat("_MainTexWidth", texture.width);
            pastelMat.SetFloat("_MainTexHeight", texture.height);
            pastelMat.SetTexture("_Texture", stamp);
            pastelMat.SetFloat("_TextureWidth", stamp.width);
            pastelMat.SetFloat("_TextureHeight", stamp.height);
            RenderTextureWithShader(pastelMat, texture);
        }

        /// <summary>
        /// Blits the texture through the material into a map-sized temporary and copies the result
        /// back into that same texture, so the texture must be readable and match the map size.
        /// </summary>
        protected void RenderTextureWithShader(Material mat, Texture2D texture) {
            RenderTexture temporary = RenderTexture.GetTemporary(mapBuilder.map.width, mapBuilder.map.height, 0, RenderTextureFormat.ARGB32);
            RenderTexture.active = temporary;
            Graphics.Blit(texture, temporary, mat);
            texture.ReadPixels(new Rect(0, 0, temporary.width, temporary.height), 0, 0);
            texture.Apply();
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(temporary);
        }

        /// <summary>
        /// Meant to be called repeatedly. A pending CPU upload runs on any later call, and each
        /// upload moves prevTime forward.
        /// </summary>
        public void UpdateImage() {
            if (pending && Time.realtimeSinceStartup - prevTime > (0.0f)) {
                GetTexture().SetPixels(colors);
                GetTexture().Apply();
                prevTime = Time.realtimeSinceStartup;
                pending = false;
            }
            // Read-back waits 0.06 s after the last fill or upload, so a fast pastel stroke is not
            // read back after every dab. For a stroke at 1.00 s, a call at 1.03 s skips and one at
            // 1.07 s reads. A CPU fill arriving sooner reads back by itself first.
            if (colorsPending && Time.realtimeSinceStartup - prevTime > 0.06f) {
                colors = GetTexture().GetPixels();
                colorsPending = false;
            }
        }
    }
}
