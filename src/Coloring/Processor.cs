/*
 * Drives the coloring of one illustration. Each color request converts the touch from the target's
 * rect space to texture pixels, fills the zone under it unless it is a border, records the change
 * in History and saves. A pastel stroke is gathered into one event, opened by OnInteractionStarted
 * and committed by OnInteractionFinished; other fills make one event per request. Undo and Do
 * replay entries onto the target. Saving writes the map at once and coalesces progress saves
 * behind a two-second delay.
 */
using ArtColoringBook.Coloring.Palettes;
using UnityEngine;
using UnityEngine.UI;
using System;
using ArtColoringBook.Core;
using System.Collections.Generic;
using System.Collections;
using ArtColoringBook.Model;

namespace ArtColoringBook.Coloring
{
	public class Processor : MonoBehaviour
	{
		public delegate void SprayModeChange(int mode);

		/// <summary>
		/// Counts Undo calls, including ones with nothing to undo, and is reset to 0 by every
		/// applied color request.
		/// </summary>
		public static int Undos = 0;

		public SprayModeChange onSprayModeChange;

		public Illustration illustration;
		public Palettes.Controller palettes;

		public Animator resetter;

		public Button reset;
		public Button undoBtn;
		public Button doBtn;

		protected  SampleType prevType;
		/// <summary>
		/// Set while a pastel sample is selected, making ToggleASprayMode do nothing.
		/// </summary>
		protected bool toggleBlocked = false;
		protected bool sprayMode = false;
		protected History history;
		/// <summary>
		/// Open pastel stroke; while it is open, Save appends each point to it instead of adding
		/// events.
		/// </summary>
		protected HistoryEvent currentEvent;

		public bool IsSprayMode()
		{
			return sprayMode;
		}

		public void Initialize( Sketch sketch, MapBuilder mapBuilder, Texture2D texture, Texture2D progress, float scaleFactor, Camera worldCamera)
		{
			illustration.Load ( sketch,  texture, progress, mapBuilder);
			illustration.SetScaleFactor (scaleFactor);
			illustration.SetWorldCamera(worldCamera);
			illustration.SetSprayMode (sprayMode);
		}

		public void Prepare()
		{
		}

		public void OnDestroy()
		{
			illustration.OnDestroy();
		}

		void Start ()
		{
			history = new History();
		}

		void OnEnable()
		{
			illustration.OnColorRequest += OnColorRequested;
			illustration.OnUpdateRequest += OnUpdateRequested;
			illustration.OnInteractionStarted += OnInteractionStarted;
			illustration.OnInteractionFinished += OnInteractionFinished;
			palettes.onSampleSelected += OnSampleSelected;
		}

		void OnDisable()
		{
			illustration.OnColorRequest -= OnColorRequested;
			illustration.OnUpdateRequest -= OnUpdateRequested;
			illustration.OnInteractionStarted -= OnInteractionStarted;
			illustration.OnInteractionFinished -= OnInteractionFinished;
			palettes.onSampleSelected -= OnSampleSelected;
		}

		public void ToggleASprayMode()
		{
			if (toggleBlocked)
				return;
			SetSprayMode (!sprayMode);
		}

		protected void SetSprayMode(bool mode)
		{
			sprayMode = mode;
			illustration.SetSprayMode(sprayMode);
			if (onSprayModeChange != null)
				onSprayModeChange(sprayMode ? 1 : 0);
		}

		protected string ConverFillType (FillType ft)
		{
			return (ft == null) ? "null" : ft.Type.ToString ();
		}

		public void Undo()
		{
			HistoryEvent e = history.Undo (); 
			Debug.Log("Undo: " + e);
			if (e != null && e.hit.Count > 0)
			{
				// A pastel stroke, or a fill over one, can't be reversed by one fill, so the zone is
				// rebuilt: step back through history for this zone to the last non-pastel fill and
				// replay forward.
				if (e.after[0].Type == SampleType.PASTEL || (e.before != null && e.before.Type == SampleType.PASTEL))
				{
					// Zone mark of the undone change; only log entries with the same first index
					// are considered.
					int mark = e.index[0];

					List<FillType> fillTypes = new List<FillType>();
					List<Vector2> hits = new List<Vector2>();
					List<int> indexes = new List<int>();

					int startIndex = 0;
					// Walks back from history.current. Each pastel event on this zone is queued
					// with its points reversed plus a null separator, and the first non-pastel
					// fill found becomes the base and ends the walk. For example, meeting a stroke
					// a1, a2 and then a red fill gives a2, a1, null, red, which the reversal below
					// turns into red, null, a1, a2.
					for (int i = history.current; i >= 0; i--)
					{
						HistoryEvent ev = history.log[i];
						int evMark = ev.index[0];
						if (evMark == mark)
						{
							if (ev.after[0].Type != SampleType.PASTEL)
							{
								fillTypes.Add(ev.after[0]);
								hits.Add(ev.hit[0]);
								indexes.Add(mark);
								break;
							}
							else
							{
								startIndex = i;
								for (int j = ev.hit.Count - 1; j >= 0; j--)
								{
									fillTypes.Add(ev.after[j]);
									hits.Add(ev.hit[j]);
									indexes.Add(mark);
								}
								// To stop at first item at zone
								fillTypes.Add(null);
								hits.Add(Vector2.zero);
								indexes.Add(0);
							}

						}
					}
					if (fillTypes.Count > 0)
					{
						// The queue ends either with the base fill or, after a pastel event, with
						// a null separator, so the entry before the separator is checked. If that
						// entry is pastel, no plain fill was found, and the oldest pastel event's
						// before fill, or the default, becomes the base.
						FillType last = fillTypes[fillTypes.Count - 1] != null ? fillTypes[fillTypes.Count - 1]: fillTypes[fillTypes.Count - 2];
						if (last.Type == SampleType.PASTEL)
						{
							fillTypes.Add(history.log[startIndex].before != null ? history.log[startIndex].before : FillType.Default);
							hits.Add(e.hit[0]);
							indexes.Add(mark);
						}
						fillTypes.Reverse();
						hits.Reverse();
						indexes.Reverse();
					}
					else
					{
						// No event on this zone was found, so the zone returns to the undone
						// event's before fill or the default.
						fillTypes.Add(e.before != null ? e.before : FillType.Default);
						hits.Add(e.hit[0]);
						indexes.Add(e.index[0]);
					}
					Debug.Log("Trying to revert action: need to clear to " + fillTypes[0] + " and then apply " +  (fillTypes.Count - 1) + " fillTypes");
					illustration.GetTarget().Fill(fillTypes.ToArray(), hits.ConvertAll(ConvertToReal).ToArray(), indexes.ToArray());
				}
				else
				{
					// A plain fill is undone by refilling the zone with its previous fill, or with
					// an empty FillType when it had none, using the hit as both points.
					FillType ft = e.before != null ? e.before: new FillType();
					ProcessFillAction(ft, ConvertToReal(e.hit[0]), ConvertToReal(e.hit[0]));
				}
				UpdateHistoryButtons ();
			}
			Undos++;
		}

		public void ShowReseter()
		{
			resetter.SetBool ("Open", true);
		}

		public void HideReseter()
		{
			resetter.SetBool ("Open", false);
		}
		public void Do()
		{
			HistoryEvent e = history.Do(); 
			if (e != null)
			{
				// One hit replays as a plain fill; a pastel stroke, even of one point, is replayed
				// point by point.
				if (e.hit.Count == 1 && (e.after[0] == null || e.after[0].Type != SampleType.PASTEL))
				{
					ProcessFillAction(e.after[0] != null ? e.after[0] : new FillType(), ConvertToReal(e.hit[0]), ConvertToReal(e.hit[0]));
				}
				else if (e.hit.Count > 0)
				{
					illustration.GetTarget ().Fill (e.after.ToArray(), e.hit.ConvertAll(ConvertToReal).ToArray(), e.index.ToArray());
				}
				UpdateHistoryButtons ();
			}
		}
			
		public void UpdateHistoryButtons()
		{
		    
			// Undo is enabled away from the start of history or while the map holds any filled
			// zone; redo is enabled away from the end.
			bool enableUndo = !history.IsFist() ;
			if (illustration != null && illustration.GetMapBilder() != null && illustration.GetMapBilder().GetFilling() != null && illustration.GetMapBilder().GetFilling().Keys.Count > 0)
				enableUndo = true;
			undoBtn.interactable = enableUndo ;
			doBtn.interactable =  !history.IsLast();
		}

		/// <summary>
		/// Hits are stored in rect space, as received, and are converted again when replayed.
		/// </summary>
		public void Save(FillType newOne, FillType oldOne, Vector2 hit, int index)
		{
			if (currentEvent != null && currentEvent.IsOpen())
			{
				currentEvent.Add(newOne, hit, index);
			}
			else
			{
				HistoryEvent ev = new HistoryEvent(newOne, oldOne, hit, index);
				bool match = false;
				// Only the latest logged event for the same zone is compared, so repeating what
				// that event did adds nothing.
				for (int i = history.log.Count - 1; i >= 0; i--)
				{
					HistoryEvent e = history.log[i];
					if (e.index[0] == index)
					{
						if (e.Equals(ev))
						{
							match = true;
						}
						break;
					}
				}
				if (!match)
					history.AddEvent(ev);
			}
		}
			
		/// <summary>
		/// The map is saved on every call. With resave, any pending delayed progress save is
		/// stopped; force saves now, and otherwise a new two-second wait starts. Stopping by name
		/// works because the coroutine is started by name.
		/// </summary>
		public void SaveToLibrary(bool resave, bool force = false, bool share = false)
		{
			Sketch sketch = illustration.sketch;
			MapBuilder builder = illustration.GetMapBilder();
			CController.Instance.User.GetLibrary().SaveMap(builder, sketch.id);
			if (resave)
			{
				StopCoroutine("DelayedSavingProgress");
				if (force)
					SaveProgress(share);
				else
					StartCoroutine("DelayedSavingProgress");
			}
		}

		public IEnumerator DelayedSavingProgress()
		{
			yield return new WaitForSeconds(2.0f);
			SaveProgress(false);
		}

		protected void SaveProgress(bool share)
		{
			StartCoroutine(SavingProgress());
			// A save for sharing also builds the picture that the share scene shows.
			if (share)
				StartCoroutine(SavingPreview(true));
		}

		public IEnumerator SavingProgress()
		{
			if (history.log.Count == 0)
				yield break;
			Texture2D target = illustration.target.GetTexture();
			yield return StartCoroutine(CController.Instance.courier.SavingProgress(target, illustration.sketch));
		}

		public IEnumerator SavingPreview(bool share = false)
		{
			Texture2D target = illustration.target.GetTexture();
			Texture2D reference = (Texture2D)illustration.reference.texture;

			Color[] tgt = target.GetPixels();
			Color[] rfr = reference.GetPixels();

			// One ratio taken from the widths scales both axes. With a 2048-wide reference over a
			// 1024-wide target, target row 10, column 3 reads reference row 20, column 6.
			float rfRatio = (float)reference.width / target.width;
			for (int i = 0; i < tgt.Length; i++)
			{
				int row = Mathf.FloorToInt((float)i / target.width);
				int col = i - row * target.width;
				i = col + row * target.width;
				int rerow = Mathf.RoundToInt(row * rfRatio);
				int recol = Mathf.RoundToInt(col * rfRatio);
				int repos = recol + rerow * reference.width;
				if (rfr.Length > repos)
				{
					// The reference is laid over the colored target by its alpha; alpha 0.25 shows
					// a quarter of the reference and three quarters of the target.
					float al = rfr[repos].a;
					float al2 = 1.0f - al;
					tgt[i] = new Color(rfr[repos].r * al + tgt[i].r * al2, rfr[repos].g * al + tgt[i].g * al2, rfr[repos].b * al + tgt[i].b * al2, 1.0f);
				}
			}
			Texture2D preview = new Texture2D(target.width, target.height);
			preview.SetPixels(tgt);
			preview.Apply();
			if (share)
				CController.Instance.User.GetLibrary().SetShared(preview);
			yield return StartCoroutine(CController.Instance.courier.SavingPreview(preview, illustration.sketch));
		}

		/// <summary>
		/// Clears the drawing and history, calls ResetSketch on the courier, then saves the map and
		/// schedules a progress save.
		/// </summary>
		public void Reset()
		{
			illustration.target.Clear();
			history.Clean();
			UpdateHistoryButtons();
			CController.Instance.courier.ResetSketch(illustration.sketch);
			HideReseter();
			SaveToLibrary(true);
		}

		protected void ProcessFillAction(FillType fillType, Vector2 hit, Vector2 prevHit)
		{
			illustration.GetTarget().Fill(fillType, hit, prevHit);
		}

		protected void OnUpdateRequested()
		{
			UpdateHistoryButtons();
		}

		protected void OnInteractionStarted(Vector2 hit)
		{
			// For a pastel sample, a stroke event opens with the zone's current fill as its
			// before.
			Sample sample = palettes.palette.Sample;
			Vector2 cor = ConvertToReal(hit);
			if (sample is SamplePastel)
			{
				FillType ft = illustration.GetMapBilder().GetFillType((int)cor.x, (int)cor.y);
				currentEvent = new HistoryEvent(ft);
			}
			// Tags the sample's fill type with the zone mark under the touch and the raw hit.
			if (sample != null)
				sample.GetFillType().SetIndex(illustration.GetMapBilder().GetZoneMark((int)cor.x, (int)cor.y), hit);
		}

		protected void OnInteractionFinished(Vector2 hit)
		{
			// A stroke with no points is dropped; the target is released either way.
			if (currentEvent != null && currentEvent.IsOpen())
			{
				currentEvent.Close();
				if (currentEvent.hit.Count > 0)
				{
					history.AddEvent(currentEvent);
					UpdateHistoryButtons();
				}
				currentEvent = null;
			}
			illustration.GetTarget().Release();
		}

		protected void OnSampleSelected(Sample sample)
		{
			// Pastel forces spray mode on and locks it; any other type turns it off and unlocks
			// it. Selecting another sample of the same type keeps the user's choice.
			if (prevType != sample.MyType)
			{
				if (sample.MyType == SampleType.PASTEL)
				{
					SetSprayMode(true);
					toggleBlocked = true;
				}
				else
				{
					SetSprayMode(false);
					toggleBlocked = false;
				}
				prevType = sample.MyType;
			}
		}

		protected void AddToRecent(Sample sample)
		{
			palettes.AddToRecent(sample);
		}

		protected void OnColorRequested(Illustration source, Vector2 hit, Vector2 prevHit, float pressure)
		{
			MapBuilder builder = illustration.GetMapBilder();
			Sample sample = palettes.palette.Sample;
			AddToRecent(sample);
			// Requests with no sample, or made while the palette bar is open, do nothing further.
			if (sample == null || palettes.bar.Opened)
				return;
			Vector2 cor = ConvertToReal(hit);
			Vector2 prevCor = ConvertToReal(prevHit);
			int iCor = (int)cor.x;
			int jCor = (int)cor.y;
			if (!builder.IsBorder(iCor, jCor))
			{
				FillType fillType = sample.GetFillType();
				FillType prevFillType = builder.GetFillType(iCor, jCor);
				int index = builder.GetZoneMark(iCor, jCor);
				// Outside spray mode, touching a zone that already has this fill clears it to an
				// empty FillType.
				if (prevFillType != null && prevFillType.IsEqual(fillType) && !sprayMode)
				{
					fillType = new FillType();
					fillType.SetPressure(pressure);
					ProcessFillAction(fillType, cor, prevCor);
					Save(fillType, prevFillType, hit, index);
				}
				else
				{
					fillType.SetPressure(pressure);
					ProcessFillAction(fillType, cor, prevCor);
					Save(fillType, prevFillType, hit, index);
				}
				UpdateHistoryButtons();
				Undos = 0;
				SaveToLibrary(true);
			}
		}


		/// <summary>
		/// Scales rect coordinates to texture pixels: with a 512-wide rect over a 1024-wide
		/// texture, x 100 becomes 200.
		/// </summary>
		protected Vector2 ConvertToReal(Vector2 hit)

		{
			return new Vector2((hit.x / illustration.target.GetComponent<RectTransform>().rect.width) * illustration.target.GetWidth(),
				(hit.y / illustration.target.GetComponent<RectTransform>().rect.height) * illustration.target.GetHeight());
		}

		/// <summary>
		/// Seconds elapsed since before, rounded to milliseconds: 1.23456 becomes 1.235.
		/// </summary>
		protected float GetTime(float before)
		{
			float t = Time.realtimeSinceStartup - before;
			return Mathf.RoundToInt(t * 1000) / 1000.0f;
		}

	}
}
