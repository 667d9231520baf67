using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ArtColoringBook.Coloring {
    /// <summary>
    /// Keeps a CPU copy of every pixel in colors, edits that array, then uploads it to the parent's
    /// image texture.
    /// </summary>
    public class DirectTextureProcessor : ITextureProcessor {
        protected MapBuilder mapBuilder;
        protected Color[] colors;
        protected TextureProcessor parent;
        private bool _ready = false;
        private Queue<Vector2> queue;
        private FillType fillType;
        private float prevTime = 0;
        private bool pending = false;
        /// <summary>
        /// The queue holds only the last point of the batch drawn before, which starts the next one.
        /// </summary>
        private bool carried = false;

        public bool IsReady() {
            return _ready;
        }

        public void SetParent(TextureProcessor prnt) {
            parent = prnt;
        }

        /// <summary>
        /// SetParent must be called first, since the resulting texture is assigned to parent.image.
        /// </summary>
        public void Prepare(MapBuilder builder, Texture2D progress = null) {
            mapBuilder = builder;

            var progressImg = new Texture2D(mapBuilder.map.width, mapBuilder.map.height);
            if (progress == null) {
                // Without saved progress the canvas starts all white at the map's size.
                colors = progressImg.GetPixels(0, 0, mapBuilder.map.width, mapBuilder.map.height);
                for (int i = 0; i < colors.Length; i++) {
                    colors[i] = Color.white;
                }
            }
            else {
                // Saved progress is used as is; its pixel count must match the map, since fills
                // index colors and map.map with the same position.
                colors = progress.GetPixels();
            }
            progressImg.SetPixels(colors);
            progressImg.Apply();
            parent.image.texture = progressImg;

            _ready = true;
        }

        public void OnDestroy() {
            // Nothing to do
        }

        /// <summary>
        /// Clears both the zone map and the pixels; an unprepared processor is left untouched.
        /// </summary>
        public void Clear() {
            if (!IsReady()) return;

            // Clean map
            mapBuilder.Clear();
            // Clean flat image
            Texture2D image = GetTexture();
            Color clean = Color.white;
            for (int i = 0; i < colors.Length; i++) {
                colors[i] = clean;
            }
            image.SetPixels(colors);
            image.Apply();
        }
        public int GetWidth() {
            return GetTexture().width;
        }

        public int GetHeight() {
            return GetTexture().height;
        }

        public Texture2D GetTexture() {
            return (Texture2D)parent.image.texture;
        }

        /// <summary>
        /// Replays fills whose hits are in texture pixels: a plain fill refills its zone, pastel
        /// points are drawn as a stroke in the zone of the run's first point, and a null ends the
        /// run.
        /// </summary>
        public void Fill(FillType[] fillTypes, Vector2[] hits, int[] indexes) {
            if (!IsReady()) return;

            int zone = -1;
            for (int i = 0; i < fillTypes.Length; i++) {
                if (fillTypes[i] == null) {
                    Release();
                    zone = -1;
                    continue;
                }
                int index = indexes[i];
                if (fillTypes[i].Type == Palettes.SampleType.PASTEL) {
                    if (zone < 0) zone = index;
                    index = zone;
                    fillTypes[i].SetIndex(zone, hits[i]);
                }
                Fill(fillTypes[i], index, hits[i], hits[i]);
            }
            Release();
        }

        /// <summary>
        /// The map's record is updated before pixels are drawn; the default fill type clears the
        /// zone's record instead of storing a fill.
        /// </summary>
        public void Fill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            if (!IsReady()) return;

            // Delegate filling to the MapBuilder.
            if (fillType.IsEqual(FillType.Default)) {
                mapBuilder.Clear(index);
            }
            else {
                mapBuilder.Fill(index, fillType);
            }

            switch (fillType.Type) {
                case Palettes.SampleType.FILL:
                    ColorFill(fillType, index, hit, prevHit);
                    break;
                case Palettes.SampleType.GRADIENT_FILL:
                    GradientFill(fillType, index, hit, prevHit);
                    break;
                case Palettes.SampleType.TEXTURE_FILL:
                    TextureFill(fillType, index, hit, prevHit);
                    break;
                case Palettes.SampleType.PASTEL:
                    PastelFill(fillType, hit, prevHit);
                    break;
            }

            // The whole pixel array is uploaded after every fill, so cost grows with image size,
            // not zone size.
            GetTexture().SetPixels(colors);
            GetTexture().Apply();

            // Set here but not read within this class.
            pending = true;
        }
        public void Fill(FillType fillType, Vector2 hit, Vector2 prevHit) {
            if (!IsReady()) return;
            // Hit is in texture pixels; its fractional part is dropped to find the zone. A pastel
            // stroke stays in the zone where it started, so that zone is the one recorded.
            PastelImpl pastel = fillType.GetImpl() as PastelImpl;
            int index = pastel != null && pastel.Index >= 0 ? pastel.Index : mapBuilder.GetZoneMark((int)hit.x, (int)hit.y);
            Fill(fillType, index, hit, prevHit);
        }

        protected void ColorFill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            // Iterate over the map to find the mark.
            for (int i = 0; i < colors.Length; i++) {
                if (mapBuilder.map.map[i] == index) {
                    colors[i] = fillType.Evaluate();
                }
            }
        }

        /// <summary>
        /// Colours the zone in storage order, so the gradient runs bottom row to top. E.g. a 200
        /// pixel zone gives the 50th pixel ratio 0.25.
        /// </summary>
        protected void GradientFill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            int pixelPosition = 0;
            int totalPixels = mapBuilder.GetZoneCount(index);

            for (int i = 0; i < colors.Length; i++) {
                if (mapBuilder.map.map[i] == index) {
                    pixelPosition++;
                    colors[i] = fillType.Evaluate(((float)pixelPosition) / totalPixels);
                }
            }
        }

        protected void TextureFill(FillType fillType, int index, Vector2 hit, Vector2 prevHit) {
            Texture2D image = GetTexture();
            int width = image.width;

            for (int i = 0; i < colors.Length; i++) {
                if (mapBuilder.map.map[i] == index) {
                    // Storage is row-major with row 0 at the bottom; e.g. width 100 and i 250 give
                    // row 2, col 50. The column is x, the first argument.
                    int row = i / width;
                    int col = i - (row * width);

                    colors[i] = fillType.Evaluate(col, row);
                }
            }
        }

        /// <summary>
        /// Pastel hits are buffered and drawn as segments; the fill type is captured when a queue
        /// is created, so each batch after a Release takes the stroke's own fill type.
        /// </summary>
        protected void PastelFill(FillType fillType, Vector2 hit, Vector2 prevHit) {
            if (queue == null) {
                queue = new Queue<Vector2>();
                this.fillType = fillType;
            }

            queue.Enqueue(hit);

            // Drawing starts on the third point; the last point of a batch then starts the next
            // one, so the stroke has no gap between batches.
            if (queue.Count > 2) {
                Release();
                queue = new Queue<Vector2>();
                queue.Enqueue(hit);
                carried = true;
            }
        }

        public void Release() {
            // Nothing happens before a pastel stroke has started.
            if (fillType == null || queue == null) return;

            float time = Time.realtimeSinceStartup;

            PastelImpl impl = (PastelImpl) fillType.GetImpl();

            // A single buffered point is stamped with the brush texture instead of drawn as a
            // segment, unless it was carried over and is drawn already.
            if (queue.Count == 1) {
                if (!carried) PastelDraw(impl, queue.Dequeue());
            }
            else {
                // PolyLine
                Vector2 current = queue.Dequeue();
                Texture2D image = GetTexture();
                while (queue.Count > 0) {
                    Vector2 next = queue.Dequeue();
                    float radius = impl.GetWidth() / 2;

                    // Bounding box of the segment grown by the brush radius and clamped to the
                    // image, so only nearby pixels are tested.
                    float minX = Mathf.Max((Mathf.Min(next.x, current.x) - radius), 0);
                    float maxX = Mathf.Min((Mathf.Max(next.x, current.x) + radius), image.width - 1);
                    float minY = Mathf.Max((Mathf.Min(next.y, current.y) - radius), 0);
                    float maxY = Mathf.Min((Mathf.Max(next.y, current.y) + radius), image.height - 1);

                    for (int x = (int)minX; x < maxX; x++) {
                        for (int y = (int)minY; y < maxY; y++) {
                            int pixelPosition = y * image.width + x;
                            // Pastel only paints pixels of the zone stored in the brush's index.
                            if (mapBuilder.map.map[pixelPosition] != impl.Index) continue;
                            float dist = getDistanceToSegment(new Vector2(x, y), current, next, 1, 1);
                            if (dist >= 0 && dist < radius) {
                                // Weight falls from 1 at the segment to 0 at the radius, and only
                                // a quarter of it is blended in, so strokes build up over repeated
                                // passes.
                                dist = (1 - dist / radius);
                                var bColor = colors[pixelPosition];
                                var fColor = impl.GetColor();
                                var fRatio = dist * 0.25f;
                                var bRatio = 1 - fRatio;
                                colors[pixelPosition] = impl.Evaluate(x, y);
                                // This blend overwrites the value just set from impl.Evaluate, so
                                // only the blended colour remains.
                                colors[pixelPosition] = new Color(bColor.r * bRatio + fColor.r * fRatio, bColor.g * bRatio + fColor.g * fRatio, bColor.b * bRatio + fColor.b * fRatio, 1);
                            }
                        }
                    }

                    current = next;
                }
            }
            GetTexture().SetPixels(colors);
            GetTexture().Apply();
            queue = null;
            carried = false;

            Debug.Log("Released: " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
        }

        protected float getDistance(Vector2 p1, Vector2 p2) {
            Vector2 vectorBetweenPoints = new Vector2(p1[0] - p2[0], p1[1] - p2[1]);
            float distanceSquared = vectorBetweenPoints[0] * vectorBetweenPoints[0] + vectorBetweenPoints[1] * vectorBetweenPoints[1];
            return Mathf.Sqrt(distanceSquared);
        }
        /// <summary>
        /// Distance from p to the segment p0-p1. When the projection falls before p0 or past p1,
        /// the distance to that end is returned if left or right is positive, otherwise -1, which
        /// callers treat as out of reach.
        /// </summary>
        protected float getDistanceToSegment(Vector2 p, Vector2 p0, Vector2 p1, float left, float right) {
            Vector2 v = p1 - p0;
            Vector2 w = p - p0;

            Vector2 pr = Vector2.Scale(w, v);
            float c1 = pr[0] + pr[1];
            if (c1 <= 0) {
                if (left > 0)
                    return getDistance(p, p0);
                else
                    return -1;
            }

            pr = Vector2.Scale(v, v);
            float c2 = pr[0] + pr[1];
            if (c2 <= c1) {
                if (right > 0)
                    return getDistance(p, p1);
                else
                    return -1;
            }

            // b is the projection's place along the segment, from 0 at p0 to 1 at p1; e.g. c1 25
            // and c2 100 put the nearest point a quarter of the way.
            float b = c1 / c2;
            Vector2 Pb = p0 + v * b;
            return getDistance(p, Pb);
        }
        protected void PastelDraw(PastelImpl impl, Vector2 hit) {
            Texture2D image = GetTexture();
            int i_width = impl.GetTexture().width;
            int i_height = impl.GetTexture().height;
            // Centres the brush texture on the hit.
            int startX = (int)hit.x - (i_width / 2);
            int startY = (int)hit.y - (i_height / 2);
            for (int x = startX; x < startX + i_width; x++) {
                for (int y = startY; y < startY + i_height; y++) {
                    if (x < 0 || x >= image.width || y < 0 || y >= image.height) continue;
                    int pixelPosition = y * image.width + x;
                    if (mapBuilder.map.map[pixelPosition] != impl.Index) continue;
                    // Brush texture coordinates are relative to the stamp corner, and the existing
                    // pixel is passed so the brush can blend into it.
                    colors[pixelPosition] = impl.Evaluate(x - startX, y - startY, colors[pixelPosition]);
                }
            }
        }

        public void UpdateImage() { /* Empty */ }
    }
}
