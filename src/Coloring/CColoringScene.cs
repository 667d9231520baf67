/*
 * Controls the coloring scene. While loading, it takes the selected sketch's map and illustration
 * from the user's library, falls back to the courier for either one that is missing, loads saved
 * progress and initializes the processor. Once loading is done, the processor is prepared, the
 * loading animation closes and open events are sent. Leaving for the menu or for sharing saves
 * progress first, and the menu path also saves a preview.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ArtColoringBook.Core;
using ArtColoringBook.Model;

namespace ArtColoringBook.Coloring {
	public class CColoringScene : CSceneController {
		public Animator loading;
		public Processor processor;
		public CanvasScaler canvasScaler;
		public LayoutElement adsBottom;

		/// <summary>
		/// Set by a leave request and reset in OnLoaded; while it is set, LoadMenu and LoadShare
		/// return at once.
		/// </summary>
		protected bool loadingMenu = false;

		/**
		 * Methods.
		 */
		public override Scenes GetName() {
			return Scenes.Coloring;
		}

		public override IEnumerator OnLoading() {
			float time = Time.realtimeSinceStartup;
			Debug.Log("CColoringScene: OnLoading start.");

			// Start loading
			loading.SetBool("Open", true);

			// Sketch
			CUser user = CController.Instance.User;
			Library library = user.GetLibrary();
			Sketch sketch = library.GetSketch(user.GetSelected());
			MapBuilder map = library.GetMap(user.GetSelected());
			Texture2D illustration = library.GetTexture(user.GetSelected());

			if (map == null) {
				Debug.Log("Hope this never triggered: MapBuilder");
				// Each Retrieve call comes right after the Loading coroutine it reads, because the
				// illustration and the progress are both read through RetrieveTexture.
				yield return StartCoroutine(CController.Instance.courier.LoadingData(sketch));
				map = CController.Instance.courier.RetrieveMapBuilder();
			}
			if (illustration == null) {
				Debug.Log("Hope this never triggered: Texture2D");
				yield return StartCoroutine(CController.Instance.courier.LoadingTexture(sketch));
				illustration = CController.Instance.courier.RetrieveTexture();
			}
			yield return StartCoroutine(CController.Instance.courier.LoadingProgress(sketch));
			Texture2D progress = CController.Instance.courier.RetrieveTexture();

			// Elapsed seconds rounded to two decimals, e.g. 1.234 s becomes 123 and then 1.23.
			Debug.Log("CMenuScene: Map loaded in: " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
			time = Time.realtimeSinceStartup;

			processor.Initialize(sketch, map, illustration, progress, GetCanvas().scaleFactor, GetCanvas().worldCamera);

			// Ads Bottom Size should be same as Ads Banner
			if (adsBottom != null) {
				Vector2 adsSize = AdMobManager.Instance.GetBannerSize();
				// Screen pixels per reference unit in height. E.g. a 1920 px screen with a
				// reference height of 1280 gives 1.5, so a 150 px banner becomes 100 units, plus
				// 50, for 150.
				float scale = Screen.height / canvasScaler.referenceResolution.y;
				adsBottom.preferredHeight = (adsSize.y / scale) + 50;
				// The spacer is shown only while billing reports that ads are on.
				adsBottom.gameObject.SetActive(CController.Instance.billing.IsAdsOn);
			}

			Debug.Log("CColoringScene: OnLoading finished in: " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
		}

		public override void OnLoaded() {
			processor.Prepare();

			// Close Loading
			loading.SetBool("Open", false);

			// The events carry the processor's illustration and the scene name.
			CEventCrier.Cry(this, CCryEvents.ImageOpen, processor.illustration);
			CEventCrier.Cry(this, CCryEvents.SceneOpen, this.GetName());

			// Preparation is finished.
			loadingMenu = false;
		}

		public override IEnumerator OnUnloading() {
			// The processor is torn down before the close events are sent.
			processor.OnDestroy();

			CEventCrier.Cry(this, CCryEvents.ImageClose, processor.illustration);
			CEventCrier.Cry(this, CCryEvents.SceneClosed, this.GetName());

			yield break;
		}

		public void LoadMenu() {
			if (CController.Instance != null && CController.Instance.sceneManager != null) {
				// Avoid double click load
				if (loadingMenu) return;
				loadingMenu = true;

				CEventCrier.Cry(this, CCryEvents.LeavingToMenuFromColoring);

				StartCoroutine(LoadingMenu());
			}
		}
		protected IEnumerator LoadingMenu() {
			loading.SetBool("Open", true);
			// Waits a quarter second after opening the loading animation, before saving starts.
			yield return new WaitForSeconds(0.25f);

			float time = Time.realtimeSinceStartup;
			Debug.Log("CColoringScene: OnLoading start.");

			// Processor coroutines stop before saving. Progress is saved before the preview, and
			// the menu loads only after both are done.
			processor.StopAllCoroutines();

			// Save Status
			CController.Instance.RememberImageFinished();

			Debug.Log("Start Saving");
			CController.Instance.User.GetLibrary().ClearShared();
			yield return StartCoroutine(processor.SavingProgress());
			yield return StartCoroutine(processor.SavingPreview());

			Debug.Log("Finished Saving and Start Loading: " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
			CController.Instance.sceneManager.LoadMenu();
		}

		public void LoadShare() {
			if (CController.Instance != null && CController.Instance.sceneManager != null) {
				// The same guard as leaving to the menu: one leave request until a scene loads.
				if (loadingMenu) return;
				loadingMenu = true;

				StartCoroutine(LoadingShare());
			}
		}
		/// <summary>
		/// Unlike leaving to the menu only progress is saved, not the preview.
		/// </summary>
		protected IEnumerator LoadingShare() {
			// On this path, coroutines stop before the loading animation opens.
			processor.StopAllCoroutines();
			loading.SetBool("Open", true);
			yield return new WaitForSeconds(0.25f);

			yield return StartCoroutine(processor.SavingProgress());

			CController.Instance.sceneManager.LoadShare();
		}
	}
}
