/*
 * Base component for one palette swatch. It holds the main image, an optional remove button and an
 * icon path, raises the static OnRemoveSample when that button is clicked, and toggles the
 * Animator's Selected flag. Subclasses report their kind through GetType and set themselves up in
 * Prepare.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ArtColoringBook.Coloring.Palettes
{
	public class Sample : MonoBehaviour
	{
        public delegate void RemoveSample(Sample sample);
		public delegate void Selected(Sample sample);

		/// <summary>
		/// Static, so one handler list serves every sample; each call passes the sample whose
		/// remove button was clicked.
		/// </summary>
		public static RemoveSample OnRemoveSample;

        public Button RemoveButton;
        public string iconPath;

        private FillType _fillType;
		public Selected OnSelected;

		public RawImage main;
		protected bool prepared;

		[HideInInspector]
		public bool selected = false;

		public FillType GetFillType()
        {
			// Created lazily on first request and reused after that.
			if (_fillType == null)
			{
				_fillType = new FillType(this);
			}

			return _fillType;
        }

        /// <summary>
        /// True while the remove button is shown; Palette.Select ignores clicks on samples in this
        /// state.
        /// </summary>
        public bool IsRemoving()
        {
            return RemoveButton != null && RemoveButton.IsActive();
        }

		// Unity's methods
        protected void Start()
        {
            // The listener is added in Start, and only when a remove button is assigned.
            if (RemoveButton != null)
            {
                RemoveButton.onClick.AddListener(HandleRemoveSample);
            }
        }

        protected void HandleRemoveSample()
        {
            if (OnRemoveSample != null)
            {
                OnRemoveSample(this);
            }
        }

        public void SetRemovable(bool removable)
        {
            RemoveButton.gameObject.SetActive(removable);
		}

		// Getters
		protected virtual SampleType GetType()
		{
			return SampleType.NONE;
		}

		public SampleType MyType
		{
			get
			{
				return GetType();
			}
		}

		// Prepare To Load
		public virtual void Prepare()
		{
			prepared = true;
		}

		public void Select()
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetBool("Selected", true);
			}

            Invoke("GetFillType", 0.25f);
		}

		public void Unselect()
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetBool("Selected", false);
			}
		}

		private void OnMouseDown()
		{
			if (OnSelected != null)
			{
				OnSelected(this);
			}
		}
	}
}
