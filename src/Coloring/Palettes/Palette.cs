/*
 * Runs the palette strip. Load takes a Packs rack and gets its cached instance from PaletteStock.
 * It moves that instance's packs and labels under this rack's transforms, then either selects the
 * first sample or restores saved custom colors, and fills the last pack with recent samples.
 * Clicks go through Select, which releases every pack, marks the chosen sample and raises
 * onSampleSelected. Picker colors and sample removals change the current pack, and the result is
 * persisted through CController as "r g b" strings. Unload hands packs and labels back to the
 * instance and resets current and the selection, so Load must run again before the palette is
 * used.
 */
using System.Collections.Generic;
using UnityEngine;
using JSON = ArtColoringBook.JSON;

using ArtColoringBook.Core;
using ArtColoringBook.Utils;
using UnityEngine.UI;

namespace ArtColoringBook.Coloring.Palettes
{
    public class Palette : Utils.Racks
    {
		public delegate void SampleSelected(Sample sample);

        public ColorPicker picker;
        /// <summary>
        /// Raised by Select(Sample) with the newly chosen sample; a SamplePicked opens the picker
        /// instead and does not raise it.
        /// </summary>
        public SampleSelected onSampleSelected;
        /// <summary>
        /// Supplies one shared Packs instance per rack name, so packs keep their samples between
        /// loads.
        /// </summary>
        public PaletteStock stock;

        /// <summary>
        /// The last sample chosen through Select(Sample), or null after Unload; Select() compares
        /// against it so that clicking the chosen sample again does nothing.
        /// </summary>
        protected Sample currentSample;

        // Getters
        public Sample Sample
		{
			get
			{
                return currentSample;
			}
		}

        // Unity's Methods
        protected override void OnEnable()
        {
			base.OnEnable();
            // OnRemoveSample is a static delegate on Sample, so every enabled palette receives
            // each removal; the -= in OnDisable stops this palette reacting once disabled.
            picker.onApplyColor += OnApplyColor;
            Sample.OnRemoveSample += OnRemoveSample;
        }

        protected override void OnDisable()
        {
			base.OnDisable();
            picker.onApplyColor -= OnApplyColor;
            Sample.OnRemoveSample -= OnRemoveSample;
        }

        /// <summary>
        /// A long press switches the current pack into edit mode, but only when that pack reports
        /// itself customizable; the press position is not used.
        /// </summary>
        protected override void OnRacksLongClick(Vector2 position)
        {
			Debug.Log("LoooongClick");
            Pack pack = (Pack)(instance.shelfs[current]);
            if (pack.IsCustomizable())
            {
                pack.SetEditable(true);
            }
        }

        /// <summary>
        /// Removes the sample from whichever pack is current, then recomputes the rack and writes
        /// the custom palettes back.
        /// </summary>
        protected void OnRemoveSample(Sample sample)
        {
			Debug.Log("Remooove Sample");
            Pack pack = (Pack)(instance.shelfs[current]);
            pack.Remove(sample);

            // EvaluateRatio then UpdateShelves follows every change to a pack's contents; Load,
            // AddToRecent and OnApplyColor run the same pair.
            EvaluateRatio();
			UpdateShelves();
            SaveCustomPalettes();
        }

        protected override float GetScaleFactor()
		{
			return scene.GetCanvas().scaleFactor;
		}

        // Unloader Methods
        public void Unload()
        {
            if (instance == null) return;

            instance.Hide();

            // Packs and labels return under the instance's own transform, so the instance cached
            // by PaletteStock stays whole for the next Load of that rack.
            for (int i = 0; i < instance.shelfs.Length; ++i)
			{
                UnloadPack((Pack)(instance.shelfs[i]));
			}

			for (int i = 0; i < instance.labels.Length; ++i)
			{
                UnloadLabel(instance.labels[i]);
			}

            HorizontalLayoutGroup shelfsLayout = racksTransform.GetComponent<HorizontalLayoutGroup>();
            shelfsLayout.padding = new RectOffset(0, 0, 0, 0);

			// Load reads shelfs[current] right after PrepareRack, so resetting to 0 makes the next
			// Load start on the first pack.
			current = 0;

			currentSample = null;
        }

        /// <summary>
        /// Ends edit mode on the pack at current, read before the base call runs, then lets the
        /// base class handle the switch.
        /// </summary>
        protected override void OnCurrentChange(int newCurrent, bool silent = false)
        {
            Pack pack = (Pack)(instance.shelfs[current]);
            pack.SetEditable(false);

            base.OnCurrentChange(newCurrent, silent);
        }

        // Loader methods
        public void Load(Packs rack)
		{
			PrepareRack(rack);
			instance.Show();
			// Activates the current pack (index 0 after Unload) before its first sample is read.
			instance.shelfs[current].OnActive();

            // The first sample decides how loading starts. A regular sample is selected right
            // away, while a SamplePicked in the first slot leads to the saved custom colors being
            // loaded instead.
            MonoBehaviour defSample = instance.shelfs[current].samples[0];

            if (!(defSample is SamplePicked))
			{
                Select((Sample)defSample);
			}
            else
			{
                LoadCustomPalettes();
			}

            // Runs for every rack; the recent list always goes into the last shelf.
            LoadRecent();

			EvaluateRatio();
			UpdateShelves();
		}

        /// <summary>
        /// Saved palette i is poured into pack i and label i, so the order of the saved palettes
        /// must match the order of the packs.
        /// </summary>
        protected void LoadCustomPalettes()
		{
            JSON.CustomPalettes jsonPalettes = CController.Instance.GetCustomPalettes();

			for (int i = 0; i < jsonPalettes.palettes.Length; ++i)
			{
                JSON.CustomPalette jsonPalette = jsonPalettes.palettes[i];
                Pack pack = (Pack)instance.shelfs[i];

                // A pack holding more than its single picker sample already has its colors, so it
                // is skipped; repeated Loads of a cached rack therefore add nothing twice.
                if (pack.samples.Length > 1) continue;
				
                for (int j = 0; j < jsonPalette.colors.Length; ++j)
				{
                    string[] clrData = jsonPalette.colors[j].Split(' ');
                    // Each entry is "r g b"; the three-argument Color constructor sets alpha to 1.
                    Color clr = new Color(float.Parse(clrData[0]), float.Parse(clrData[1]), float.Parse(clrData[2]));
                    
                    pack.Add(CreateColorSample(clr, pack.Container), false);

					// The first color of a palette also tints that palette's label.
					if (j == 0)
					{
                        ((PaletteLabel)instance.labels[i]).Fill(clr);
					}
				}
			}
			
		}

        // PackRack
        protected void PrepareRack(Packs data)
		{
			// Returns the cached instance for this rack name, or a new clone the first time the
			// name is seen.
			instance = stock.GetInstance(data);
            HorizontalLayoutGroup shelfsLayout = racksTransform.GetComponent<HorizontalLayoutGroup>();

			for (int i = 0; i < instance.shelfs.Length; ++i)
			{
                PreparePack((Pack)instance.shelfs[i]);
			}

			for (int i = 0; i < instance.labels.Length; ++i)
			{
                PrepareLabel(instance.labels[i]);
			}
		}

		/// <summary>
		/// SetParent with worldPositionStays false keeps local values; scale is reset to 1 and z to
		/// 0 so the pack sits flat in the layout.
		/// </summary>
		protected void PreparePack(Pack pack)
		{
			pack.Refresh();

			pack.transform.SetParent(racksTransform, false);
            pack.transform.localScale = new Vector3(1f, 1f, 1f);

			RectTransform rtrans = (RectTransform)pack.transform;
            rtrans.anchoredPosition3D = new Vector3(rtrans.anchoredPosition3D.x, rtrans.anchoredPosition3D.y, 0.0f);
		}

		/// <summary>
		/// Moves the pack back under the shared instance; the pack is not destroyed.
		/// </summary>
		protected void UnloadPack(Pack pack)
		{
            pack.transform.SetParent(instance.transform, false);
		}


        // Palettes
        protected void PrepareLabel(Label label)
        {
            label.transform.SetParent(labelsTransform, false);

            GameObject labelObj = label.gameObject;
            labelObj.transform.localScale = new Vector3(1f, 1f, 1f);
            RectTransform rtrans = (RectTransform)labelObj.transform;
            rtrans.anchoredPosition3D = new Vector3(rtrans.anchoredPosition3D.x, rtrans.anchoredPosition3D.y, 0.0f);
        }

        protected void UnloadLabel(Label label)
        {
            label.transform.SetParent(instance.transform, false);
        }

        // Protected Methods
		protected override void Select()
		{
			// Does nothing when no rack is loaded or when current points past the last pack.
			if (instance == null || current >= instance.shelfs.Length) return;

            // Hit-tests only the current pack at the mouse position.
            Sample clickedSample = (Sample)instance.shelfs[current].GetClickedSample(Input.mousePosition);

            // A click on empty space inside the pack ends its edit mode.
            if (clickedSample == null)
			{
                ((Pack)(instance.shelfs[current])).SetEditable(false);
                return;
			}

            // Re-clicking the selected sample, or clicking a sample whose remove button is
            // showing, leaves the selection unchanged.
            if (currentSample == clickedSample || clickedSample.IsRemoving()) return;

            Select(clickedSample);
		}

        /// <summary>
        /// A SamplePicked opens the ColorPicker and leaves the selection as it was; the chosen
        /// color arrives later through OnApplyColor.
        /// </summary>
        protected void Select(Sample sample)
        {
            if (sample == null) return;

            if (sample is SamplePicked)
            {
                picker.Open();
                return;
            }

			Shelf[] shelfs = instance.shelfs;

            currentSample = sample;

            // Every pack is released first, so only the current pack shows a selected sample.
            for (int i = 0; i < shelfs.Length; ++i)
            {
                ((Pack)shelfs[i]).Release();
            }

            ((Pack)shelfs[current]).OnSelected(sample);

            if (onSampleSelected != null)
            {
                onSampleSelected(currentSample);
            }
        }

        public void LoadRecent()
		{
			// The recent list is always the last shelf of the rack.
			Pack recentPack = (Pack)instance.shelfs[instance.shelfs.Length - 1];
            JSON.CustomPalette jsonPalette = CController.Instance.data.RecentPalette;

			// The shown samples are replaced by the saved list, which may have changed while
			// another palette was shown.
			recentPack.SetLimit(0);
			for (int i = 0; i < jsonPalette.samples.Length; ++i)
			{
                LoadRecent(jsonPalette.samples[i], recentPack, false);
			}
		}

		public void AddToRecent(Sample sample)
		{
            // Pastel samples are never recorded.
            if (sample == null || sample is SamplePastel) return;

			JSON.CustomPalette jsonPalette = CController.Instance.data.RecentPalette;
			JSON.CustomSample jsonSample = ConvertToCustomSample(sample);

			for (int i = 0; i < jsonPalette.samples.Length; ++i)
			{
				// Solid colors (type 0) count as duplicates when their RGB strings match, and
				// types above 0 when their iconPath matches; a duplicate leaves the list
				// unchanged.
				if (jsonPalette.samples[i].type != jsonSample.type) continue;
                if (jsonSample.type == 0 && jsonSample.color == jsonPalette.samples[i].color)
				{
					return;
				}
                if (jsonSample.type > 0 && jsonSample.iconPath == jsonPalette.samples[i].iconPath)
				{
					return;
				}
			}

            // The new entry goes first, ahead of the existing samples.
            List<JSON.CustomSample> samples = new List<JSON.CustomSample>();
            samples.Add(jsonSample);
            samples.AddRange(jsonPalette.samples);

            // Caps the list at 22, dropping the oldest entries from the end. A full 22-entry list
            // plus one new sample gives 23 entries, and the last one is removed.
            while (samples.Count > 22)
			{
                samples.RemoveAt(samples.Count - 1);
			}

            jsonPalette.samples = samples.ToArray();

            // Stores the new array back on CController's shared data.
            CController.Instance.data.RecentPalette = jsonPalette;

            Pack recentPack = (Pack)instance.shelfs[instance.shelfs.Length - 1];
            // Only the new sample is added to the visible pack, at the front; LoadRecent then
            // applies the 22-sample limit again.
            LoadRecent(jsonSample, recentPack, true);

			EvaluateRatio();
            UpdateShelves();
		}

        /// <summary>
        /// Builds a sample from its saved form. An empty pack is loaded with it as its only sample;
        /// otherwise it is added at the front or the end, depending on toFisrt.
        /// </summary>
        public void LoadRecent(JSON.CustomSample json, Pack pack, bool toFisrt = false)
        {
            Sample sample = CreateFromCustomSample(json, pack);
            if (pack.samples.Length == 0)
            {
                pack.Load(new Sample[] { sample });
            }
            else
            {
                pack.Add(sample, toFisrt);
            }

            // The limit is set after adding, matching the cap of 22 kept by AddToRecent.
            pack.SetLimit(22);
        }

		/// <summary>
		/// Type codes are 0 solid, 1 gradient, 2 texture and 3 pastel. Pastel is tested first, so
		/// the order of these checks decides the code.
		/// </summary>
		protected JSON.CustomSample ConvertToCustomSample(Sample sample)
		{
            JSON.CustomSample json = new JSON.CustomSample();

            if (sample is SamplePastel)
			{
                SamplePastel s = (SamplePastel)sample;
                json.type = 3;
                json.color = ConverColorToString(s.color);
			}
			else if (sample is SampleColor)
			{
				SampleColor s = (SampleColor)sample;
				json.type = 0;
				json.color = ConverColorToString(s.color);
			}
			else if (sample is SampleGradient)
			{
				SampleGradient s = (SampleGradient)sample;
				json.type = 1;
                json.gradient = ConverGradientToString(s.gradient);
			}
			else if (sample is SampleTexture)
			{
				SampleTexture s = (SampleTexture)sample;
				json.type = 2;
                json.color = ConverColorToString(s.color);
                json.isBlack = s.isBlack;
                // Paths are stored relative to the Resources folder, the form Resources.Load
                // expects.
                json.texturePath = s.texturePath.Replace("Assets/Resources/", string.Empty);
			}

            json.iconPath = sample.iconPath == null ? string.Empty : sample.iconPath.Replace("Assets/Resources/", string.Empty);

            return json;
		}

		/// <summary>
		/// Reverses ConvertToCustomSample for types 0 to 2; any other type, pastel included,
		/// returns null.
		/// </summary>
		protected Sample CreateFromCustomSample(JSON.CustomSample json, Pack pack)
		{
            Sample sample = null;

			switch (json.type)
			{
				case 0:
					sample = CreateColorSample(ConverColorFromString(json.color), pack.Container);
					break;
				case 1:
                    sample = CreateGradientSample(ConverGradientFromString(json.gradient), pack.Container, json.iconPath);
					break;
				case 2:
                    sample = CreateTextureSample(ConverColorFromString(json.color), json.isBlack, pack.Container, json.iconPath, json.texturePath);
					break;
			}

			return sample;
		}

        protected void OnApplyColor(ColorPicker sender, Color color)
        {
            // Saved colors keep only RGB, so alpha is forced to 1 to make the live sample match
            // what is saved.
            color = new Color(color.r, color.g, color.b, 1f);
            
            Pack pack = (Pack)(instance.shelfs[current]);

            Sample customSample = CreateColorSample(color, pack.Container);
            // Fewer than two samples means the pack holds only its picker sample, so this first
            // real color also tints the label, as in LoadCustomPalettes.
            if (pack.samples.Length < 2)
			{
                PaletteLabel palLabel = (PaletteLabel)instance.labels[current];
                palLabel.Fill(color);
			}

            pack.Add(customSample, false);

            EvaluateRatio();
			UpdateShelves();

            SaveCustomPalettes();
        }

        /// <summary>
        /// Rebuilds the whole saved set from the packs each time, skipping the last shelf (the
        /// recent list).
        /// </summary>
        protected void SaveCustomPalettes()
		{
            List<JSON.CustomPalette> jsonList = new List<JSON.CustomPalette>();

            // Package only customPalettes
            for (int i = 0; i < instance.shelfs.Length - 1; ++i)
			{
                Pack pack = (Pack)instance.shelfs[i];

                // A pack with only the picker sample is saved empty, so each pack keeps its place
                // when LoadCustomPalettes puts them back by position.
                JSON.CustomPalette jsonPalette = new JSON.CustomPalette();
                // Example: a pack with three colors and its picker sample has length 4 and gives 3
                // slots. A slot whose sample is not a SampleColor stays null, and slot 0 is also
                // stored as mainColor.
                jsonPalette.colors = new string[pack.samples.Length - 1];
                // Save just SampleSolids
                for (int i2 = 0; i2 < pack.samples.Length - 1; ++i2)
                {
                    if (pack.samples[i2] == null || !(pack.samples[i2] is SampleColor)) continue;

                    SampleColor sColor = (SampleColor)pack.samples[i2];
                    if (sColor == null) continue;

                    string color = ConverColorToString(sColor.color);
                    jsonPalette.colors[i2] = color;
                    if (i2 == 0) jsonPalette.mainColor = color;
                }

                jsonList.Add(jsonPalette);
			}

            JSON.CustomPalettes jsonPalettes = new JSON.CustomPalettes();
            jsonPalettes.palettes = jsonList.ToArray();

            // Hands the whole set to CController to be saved.
            CController.Instance.SaveCustomPalettes(jsonPalettes);
		}

        /// <summary>
        /// Drops alpha and uses default float formatting; for example (1, 0.5, 0) becomes "1 0.5
        /// 0", which ConverColorFromString and LoadCustomPalettes parse back.
        /// </summary>
        protected string ConverColorToString(Color clr)
		{
			return clr.r + " " + clr.g + " " + clr.b;
		}

        protected Color ConverColorFromString(string clr)
		{
            string[] clrData = clr.Split(' ');
            return new Color(float.Parse(clrData[0]), float.Parse(clrData[1]), float.Parse(clrData[2]));
		}

        /// <summary>
        /// Keeps only the first two color keys, joined as "r g b;r g b"; alpha keys are not saved.
        /// </summary>
        protected string ConverGradientToString(Gradient grd)
		{
            string clr1 = ConverColorToString(grd.colorKeys[0].color);
            string clr2 = ConverColorToString(grd.colorKeys[1].color);

            return clr1 + ";" + clr2;
		}

        /// <summary>
        /// Rebuilds a two-key gradient at positions 0 and 1, with both alphas set to 1.
        /// </summary>
        protected Gradient ConverGradientFromString(string grd)
		{
			string[] clrsData = grd.Split(';');

            Color clr1 = ConverColorFromString(clrsData[0]);
            Color clr2 = ConverColorFromString(clrsData[1]);

            Gradient gradient = new Gradient();
            gradient.SetKeys(new GradientColorKey[]
            {
                new GradientColorKey(clr1, 0),
                new GradientColorKey(clr2, 1),
            }, new GradientAlphaKey[]
            {
                new GradientAlphaKey(1f, 0),
                new GradientAlphaKey(1f, 1),
            });

            return gradient;
		}

        /// <summary>
        /// Clones the shared sample prefab under the pack and swaps its base Sample component for a
        /// SampleColor. The main image and remove button references are copied over first, because
        /// they are lost when the old component is removed.
        /// </summary>
        protected Sample CreateColorSample(Color clr, Transform pack)
		{
            GameObject sampleGO = Instantiate(CController.Instance.stock.sample, pack);

            RawImage main = sampleGO.GetComponent<Sample>().main;
            Button removeButton = sampleGO.GetComponent<Sample>().RemoveButton;

            // DestroyImmediate removes the old component in this call, so the object never carries
            // both Sample components at once.
            DestroyImmediate(sampleGO.GetComponent<Sample>());
            sampleGO.AddComponent<SampleColor>();

            SampleColor sample = sampleGO.GetComponent<SampleColor>();
            sample.main = main;
            sample.RemoveButton = removeButton;
            sample.SetColor(clr);

            sample.Prepare();

            return sample;
		}

		/// <summary>
		/// Same swap as CreateColorSample, but installs a SampleGradient; the icon is drawn only
		/// when Resources.Load finds it.
		/// </summary>
		protected Sample CreateGradientSample(Gradient grd, Transform pack, string path)
		{
            GameObject sampleGO = Instantiate(CController.Instance.stock.sample, pack);

			RawImage main = sampleGO.GetComponent<Sample>().main;
			Button removeButton = sampleGO.GetComponent<Sample>().RemoveButton;

            DestroyImmediate(sampleGO.GetComponent<Sample>());
			sampleGO.AddComponent<SampleGradient>();

            SampleGradient sample = sampleGO.GetComponent<SampleGradient>();
			sample.main = main;
			sample.RemoveButton = removeButton;
            sample.SetGradient(grd);

			// Resources.Load takes paths without an extension, so ".png" is removed; the trimmed
			// path is also what iconPath stores.
			path = path.Replace(".png", string.Empty);
            sample.iconPath = path;
            Texture2D texture2D = Resources.Load<Texture2D>(path); 
            if (texture2D != null)
            {
                sample.SetDrawnTexture(texture2D);
            }

            return sample;
		}

		/// <summary>
		/// Both paths are stored on the sample as passed in; only the copies handed to
		/// Resources.Load lose their .png or .jpeg extension.
		/// </summary>
		protected Sample CreateTextureSample(Color clr, bool isBlack, Transform pack, string iconPath, string texturePath)
		{
            GameObject sampleGO = Instantiate(CController.Instance.stock.sample, pack);

			RawImage main = sampleGO.GetComponent<Sample>().main;
			Button removeButton = sampleGO.GetComponent<Sample>().RemoveButton;

            DestroyImmediate(sampleGO.GetComponent<Sample>());
			sampleGO.AddComponent<SampleTexture>();

            SampleTexture sample = sampleGO.GetComponent<SampleTexture>();
			sample.main = main;
			sample.RemoveButton = removeButton;
            
			sample.iconPath = iconPath;
            sample.texturePath = texturePath;

            texturePath = texturePath.Replace(".png", string.Empty).Replace(".jpeg", string.Empty);
            Texture2D textureLoad = Resources.Load<Texture2D>(texturePath);
            sample.SetTexture(textureLoad, clr, isBlack);


            iconPath = iconPath.Replace(".png", string.Empty);
            Texture2D iconLoad = Resources.Load<Texture2D>(iconPath);

            if (iconLoad != null)
            {
                sample.SetDrawnTexture(iconLoad);
            }

            return sample;
		}

		/// <summary>
		/// Uses the separate pastelSample prefab; only the main image is carried over, and there is
		/// no remove button to copy.
		/// </summary>
		protected Sample CreatePastelSample(Color clr, string id, Transform pack, string path)
		{
            GameObject sampleGO = Instantiate(CController.Instance.stock.pastelSample, pack);

			RawImage main = sampleGO.GetComponent<Sample>().main;

            DestroyImmediate(sampleGO.GetComponent<Sample>());
			sampleGO.AddComponent<SamplePastel>();

            SamplePastel sample = sampleGO.GetComponent<SamplePastel>();
			sample.main = main;
            sample.SetColor(clr);

			path = path.Replace(".png", string.Empty);
            sample.iconPath = path;
			Texture2D texture2D = Resources.Load<Texture2D>(path);
			if (texture2D != null)
			{
				sample.SetDrawnTexture(texture2D);
			}

			return sample;
		}
    }
}
