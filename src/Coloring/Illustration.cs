/*
 * Turns pointer input on a coloring page into pan, pinch zoom and colour requests. Load fits this
 * rect and both images to the map's aspect and starts DelayedCheckHit. A press released without
 * passing the drag threshold or pinching becomes one CheckHit. In spray mode, one-finger drag
 * points are queued instead, and the coroutine turns consecutive pairs into segments. CheckHit
 * finds the reference image by UI raycast, converts the point to rect units and raises
 * OnColorRequest. Move, Scale and OnMouseUp share moved, scaled and prevPos, which OnMouseDown
 * resets.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ArtColoringBook.JSON;

namespace ArtColoringBook.Coloring
{
	/// <summary>
	/// Page view that turns mouse/touch input into pan, pinch zoom and colour requests in the page's
	/// rect units; Load must run before any input, since it creates the hit queue.
	/// </summary>
	public class Illustration : MonoBehaviour
	{
		public delegate void ColorRequest (Illustration illustration, Vector2 hit, Vector2 hitFrom, float pressure);
		public ColorRequest OnColorRequest;

		public delegate void UpdateRequest ();
		public UpdateRequest OnUpdateRequest;

		public delegate void InteractionStarted (Vector2 hit);
		public InteractionStarted OnInteractionStarted;

		public delegate void InteractionFinished (Vector2 hit);
		public InteractionFinished OnInteractionFinished;

		public TextureProcessor target;
		public RawImage reference;

		public Model.Sketch sketch;

		/// <summary>
		/// Finger spacing from the last Scale frame; it is read only once scaled is true.
		/// </summary>
		protected float prevD = 0;
		protected bool scaled = false;
		protected bool moved = false;

		protected Vector3 prevPos = Vector2.zero;
		/// <summary>
		/// Negative infinity marks that no previous spray point exists; DelayedCheckHit tests the x
		/// component for it.
		/// </summary>
		protected Vector3 prevHit = Vector3.negativeInfinity;
		protected Queue<Vector3> hits;

		protected Coroutine delayedChecker;
		protected MapBuilder mapBuilder;

		/// <summary>
		/// Divides screen-pixel drag deltas into anchoredPosition units in Move, so it must be set
		/// before panning; with 2, a 40 px drag moves the page 20 units.
		/// </summary>
		protected float scaleFactor;
		protected Camera worldCamera;

		protected bool sprayMode = false;

		public float zoomMax = 25f;
		public float zoomMin = 0.5f;

		private bool mouseDown = false;

		public TextureProcessor GetTarget() {
			return target;
		}

		public MapBuilder GetMapBilder() {
			return this.mapBuilder;
		}

		public void SetScaleFactor(float sf) {
			this.scaleFactor = sf;
		}

		public void SetWorldCamera(Camera cam) {
			this.worldCamera = cam;
		}

		public void SetSprayMode(bool spray) {
			sprayMode = spray;
		}

		public void Clear() {
			this.mapBuilder = null;

			this.sketch = null;
			((RectTransform) transform).anchoredPosition = new Vector2(0, 0);
		}

		public void OnDestroy() {
			StopCoroutine("DelayedCheckHit");
			target.OnDestroy();
		}

		public void Load(Model.Sketch sk, Texture2D texture, Texture2D progress, MapBuilder map) {
			// The queue must exist before the coroutine starts, since DelayedCheckHit reads it
			// every frame and OnMouseDown clears it.
			this.hits = new Queue<Vector3>();
			StartCoroutine("DelayedCheckHit");

			this.sketch = sk;

			this.mapBuilder = map;
			float time = Time.realtimeSinceStartup;
			target.Prepare(this.mapBuilder, progress);

			if (texture != null) {
				PrepareReference(texture);
				Debug.Log("Illustration: Reference prepared: " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
			}

			Debug.Log("Illustration: Target initialized prepared: " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);


			time = Time.realtimeSinceStartup;
			RectTransform rTarget = (RectTransform) transform;
			// Shrinks the current size along one axis to the map's aspect. From 1000 by 1000, a
			// 2000 by 1000 map gives 1000 by 500, and a 500 by 1000 map gives 500 by 1000.
			float ratio = (float)map.map.width / map.map.height;
			Vector2 size;
			if (ratio > 1) {
				size = new Vector2(rTarget.sizeDelta.x, rTarget.sizeDelta.y / ratio);
			} else {
				size = new Vector2(rTarget.sizeDelta.x * ratio, rTarget.sizeDelta.y);
			}
			rTarget.sizeDelta = size;
			((RectTransform) reference.transform).sizeDelta = size;
			((RectTransform) target.transform).sizeDelta = size;
			Debug.Log("Illustration: Page is ready: " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);

            if (OnUpdateRequest != null ) {
				OnUpdateRequest.Invoke();
			}
		}

		protected void PrepareReference (float[] colors, int w, int h) {
			RedrawReference (colors, w, h);
		}

		protected void PrepareReference (int[] colors, int w, int h) {
			RedrawReference (colors, w, h);
		}

		protected void PrepareReference (Texture2D tex) {
			this.reference.texture = tex;
		}

		/// <summary>
		/// Each value becomes the alpha of a black pixel, in the texture's row order. clrs must not
		/// be longer than w times h, or the copy runs past the pixel array.
		/// </summary>
		protected void RedrawReference (float[] clrs, int w, int h) {
			Texture2D tex = new Texture2D (w, h);
			Color[] colors = tex.GetPixels ();

			for (int i=0; i<clrs.Length; i++) {
				colors [i] = new Color (0, 0, 0, clrs [i]);
			}

			tex.SetPixels (colors);
			tex.Apply ();

			this.reference.texture = tex;
		}

		protected void RedrawReference (int[] clrs, int w, int h) {
			Texture2D tex = new Texture2D (w, h);
			Color[] colors = tex.GetPixels ();
			
			Color transparent = new Color (0, 0, 0, 0);
			for (int i=0; i<clrs.Length; i++) {
				colors [i] = clrs [i] == 0 ? Color.black : transparent;
			}
			
			tex.SetPixels (colors);
			tex.Apply ();
			
			this.reference.texture = tex;

		}

		#region INPUTS

		private void OnMouseDown() {
			mouseDown = true;
			moved = false;
			scaled = false;
			// A point the last stroke left queued is dropped, so the new stroke does not start from it.
			hits.Clear();

			prevPos = Input.mousePosition;

			if (OnInteractionStarted != null) {
				OnInteractionStarted.Invoke(this.GetHit (Input.mousePosition));
			}
		}
		
		private void OnMouseUp() {
			mouseDown = false;
			// With the marker reset, points still being drained start a new chain instead of
			// joining this stroke.
			prevHit = Vector3.negativeInfinity;

			if (!moved && !scaled) {
				// Without movement, prevPos is still the press point, so both ends of the request
				// lie within the 10-pixel dead zone.
				CheckHit (Input.mousePosition, prevPos);
			}

			if (OnInteractionFinished != null) {
				OnInteractionFinished.Invoke(this.GetHit (Input.mousePosition));
			}
		}
		
		private void OnMouseDrag() {

		}

		private void Update() {
			if (mouseDown) {
				// A pinch also pans, with coloring off; one touch may colour in spray mode. With a
				// mouse alone, touchCount is 0, so neither branch runs.
				if (Input.touchCount == 2) {
					this.Scale();
					this.Move (Input.touchCount < 2);
				} else if (Input.touchCount == 1) {
					this.Move (Input.touchCount < 2);
				}
			}
		}

		private void Move(bool coloring) {
			float distance = Vector2.Distance (prevPos, Input.mousePosition);
			
			// Until the first move, drift under 10 screen pixels is ignored so a shaky tap still
			// counts as a tap; after that every change is handled.
			if (!moved && distance < 10f) {
				return;
			}

			Vector3 current = Input.mousePosition;
			if (current == prevPos) {
				return;
			}

			if (sprayMode && coloring) {
				hits.Enqueue(current);
			} else {
				// The step that crosses the threshold only sets moved and prevPos, so a 12 px jump
				// does not pan; only later steps do.
				if (moved) {
					RectTransform tr = (RectTransform) transform;
					Vector2 dif = (Vector2) (current - prevPos) / scaleFactor;
					tr.anchoredPosition += dif;
				}
			}

			moved = true;
			prevPos = current;
		}

		private void Scale() {
			Vector2 f0t = Input.GetTouch(0).position;
			Vector2 f1t = Input.GetTouch(1).position;
			
			float d = Vector2.Distance (f0t, f1t);
			
			if (scaled) {
				RectTransform tr = (RectTransform) transform;
				
				float scale = tr.localScale.x;

				// Growth scales with the current zoom. Spreading the fingers 100 px gives 1 +
				// 100/1024 ≈ 1.098 at scale 1, and 2 + 100/512 ≈ 2.195 at scale 2.
				scale = scale + ((d - prevD) / (1024f / scale));

				// Position is stored as a fraction of the size at the old scale and reapplied at the
				// new one, keeping the same point of the picture under the anchor.
				Vector2 da = new Vector2 (tr.anchoredPosition.x/(tr.rect.width*tr.localScale.x), tr.anchoredPosition.y/(tr.rect.height*tr.localScale.x));

				scale = FixScale (scale);
				tr.localScale = new Vector3(scale, scale, 1);
				tr.anchoredPosition = new Vector2 (da.x * (tr.rect.width * scale), da.y * (tr.rect.height * scale));
			}

			scaled = true;
			prevD = d;
		}

		private void Scale(float d) {
			if (scaled) {
				RectTransform tr = (RectTransform) transform;
				
				float scale = tr.localScale.x;
				float sNew = scale + d;

				Vector2 da = new Vector2 (tr.anchoredPosition.x/(tr.rect.width*scale), tr.anchoredPosition.y/(tr.rect.height*scale));

				sNew = FixScale (sNew);
				tr.localScale = new Vector3(sNew, sNew, 1);
				tr.anchoredPosition = new Vector2 (da.x * (tr.rect.width * sNew), da.y * (tr.rect.height * sNew));
			
			}

			scaled = true;
		}

		/// <summary>
		/// Clamps to zoomMin..zoomMax. If zoomMin exceeds zoomMax, the result is zoomMin, since
		/// that test comes last.
		/// </summary>
		protected float FixScale(float zoom) {
			if (zoom > zoomMax) {
				zoom = zoomMax;
			}

			if (zoom < zoomMin) {
				zoom = zoomMin;
			}

			return zoom;
		}

		#endregion
		
		#region COROUTINE

		private System.Collections.IEnumerator DelayedCheckHit() {
			while (true) {
				// Waits for at least two points so a segment exists, then drains one segment per
				// frame, each end becoming the next start. Queue A, B, C gives CheckHit(B, A),
				// then CheckHit(C, B).
				if (hits.Count > 1) {
					this.prevHit = Vector3.negativeInfinity;
						
					while (hits.Count > 0) {
						if (float.IsNegativeInfinity(this.prevHit.x)) {
							this.prevHit = hits.Dequeue();
						}

						if (hits.Count > 0) {
							Vector3 current = hits.Dequeue ();
							this.CheckHit(current, prevHit);
							prevHit = current;
						}

						yield return new WaitForEndOfFrame();
					}
				}
				
				yield return new WaitForEndOfFrame();
			}
		}

		#endregion

		#region HIT
		
		private void CheckHit(Vector3 position, Vector3 prevPosition) {
			float pressure = 1;
			if (Input.touchPressureSupported && Input.touchCount > 0) {
				pressure = Input.touches [0].pressure;
			}

			Vector2 hit = this.GetHit(position);
			Vector2 prevHit = this.GetHit(prevPosition);

			// Only the end must land on the reference; the start is passed as it is, and is (-1,
			// -1) if it missed.
			if (hit.x >= 0 && hit.y >= 0) {
				NotifyHit (hit, prevHit, pressure);
			}
		}
		
		private void NotifyHit(Vector2 hit, Vector2 prevHit, float pressure) {
			if (OnColorRequest != null) {
				OnColorRequest.Invoke(this, hit, prevHit, pressure);
			}
		}

		/// <summary>
		/// Returns (-1, -1) when the reference image is not among the UI raycast hits at this
		/// point, which CheckHit's non-negative test rejects.
		/// </summary>
		private Vector2 GetHit(Vector3 position) {
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = position;
			
			List <RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, results);
			
			if (results.Count > 0) {
				RaycastResult res = GetRaycast(reference.gameObject, results.ToArray());
				if (res.gameObject != null) {
					RectTransform imgRs = (RectTransform) reference.transform;
					return GetImgClickedPos(imgRs, res.screenPosition);
				}
			}

			return new Vector2(-1f, -1f);
		}

		private RaycastResult GetRaycast(GameObject go, RaycastResult[] results) {
			RaycastResult res = new RaycastResult ();
			
			for (int a=0; a<results.Length; a++) {
				if (results[a].gameObject == go) {
					res = results[a];
					break;
				}
			}

			return res;
		}

		/// <summary>
		/// Result is in the reference's rect units from its bottom-left, rounded; Processor scales
		/// it to texture pixels.
		/// </summary>
		private Vector2 GetImgClickedPos(RectTransform imgRect, Vector2 clickPos) { //clickPos: screen position. (the position that you click in screen)
			// Adding half the rect moves the origin to the bottom-left. For a 400 by 300 rect,
			// local (-200, -150) gives (0, 0) and the centre gives (200, 150).
			Vector2 retPos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle (imgRect, clickPos, worldCamera, out retPos);
			return new Vector2 (Mathf.RoundToInt (imgRect.rect.width/2 + retPos.x), Mathf.RoundToInt (imgRect.rect.height/2 + retPos.y)); //retPos: position on Image (The origin is centre of picture)
		}

		#endregion
	}
}
