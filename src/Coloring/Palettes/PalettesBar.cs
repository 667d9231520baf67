/*
 * Runs the palette-selection bar. Load builds one PaletteButton per PaletteLabelModel, marks the
 * first as chosen and shows only SOLID buttons. ChangePallete turns on the header for the chosen
 * type and hides every button whose packs have a different paletteType. A button click raises
 * OnPaletteSelected with that button's packs and moves the chosen marker to it. Open, Close and
 * Toogle set the Animator's Show flag and report through OnPaletteOpened; Load must run before
 * ChangePallete or ResetButton, since both walk the buttons array.
 */
using UnityEngine;

using Core = ArtColoringBook.Core;

namespace ArtColoringBook.Coloring.Palettes
{
	public class PalettesBar : MonoBehaviour
	{
		public delegate void PaletteOpened(bool open);
		public delegate void PaletteSelected(Packs packs);

        public PaletteSelected OnPaletteSelected;
        public PaletteOpened OnPaletteOpened;

		/// <summary>
		/// Backs Opened; set only by Open and Close.
		/// </summary>
		private bool _opened;
		public bool Opened
		{
			get
			{
				return _opened;
			}
		}

		/// <summary>
		/// False until one Update has run after the bar is enabled or opened, so Update skips that
		/// first frame.
		/// </summary>
		protected bool ready = false;
        protected Packs.PALETTE_TYPE openedNow = Packs.PALETTE_TYPE.SOLID;
        protected PaletteButton[] buttons;

		public Transform content;

		/// <summary>
		/// Header objects, one per palette type; exactly one is active after ChangePallete is given
		/// a known type.
		/// </summary>
		public GameObject hSolid;
		public GameObject hGradient;
		public GameObject hPatern;
		public GameObject hCustom;

		public void Toogle()
		{
			if (_opened)
			{
				Close();
			}
			else
			{
				Open();
			}
		}

		/// <summary>
		/// The Animator is optional, so the state and the callback update even without one;
		/// clearing ready makes Update skip the next frame.
		/// </summary>
		public void Open()
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetBool("Show", true);
			}
			_opened = true;
			ready = false;
            if (OnPaletteOpened != null)
            {
                OnPaletteOpened(true);
            }
        }

        public void Close()
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetBool("Show", false);
			}
			_opened = false;
            if (OnPaletteOpened != null)
            {
                OnPaletteOpened(false);
            }
		}

		/// <summary>
		/// Maps the exact upper-case names to the enum; any other string changes nothing.
		/// </summary>
		public void ChangePallete(string type)
		{
			switch (type)
			{
				case "SOLID":
					ChangePallete(Packs.PALETTE_TYPE.SOLID);
					break;
				case "GRADIENT":
					ChangePallete(Packs.PALETTE_TYPE.GRADIENT);
					break;
				case "PATTERN":
					ChangePallete(Packs.PALETTE_TYPE.PATTERN);
					break;
				case "CUSTOM":
					ChangePallete(Packs.PALETTE_TYPE.CUSTOM);
					break;
			}
		}

		public void ChangePallete(Packs.PALETTE_TYPE type)
		{
			switch (type)
			{
				case Packs.PALETTE_TYPE.SOLID:
                    hSolid.SetActive(true);
                    hGradient.SetActive(false);
                    hPatern.SetActive(false);
					hCustom.SetActive(false);
					break;
				case Packs.PALETTE_TYPE.GRADIENT:
					hSolid.SetActive(false);
                    hGradient.SetActive(true);
                    hPatern.SetActive(false);
                    hCustom.SetActive(false);
                    break;
				case Packs.PALETTE_TYPE.PATTERN:
                    hSolid.SetActive(false);
                    hGradient.SetActive(false);
                    hPatern.SetActive(true);
                    hCustom.SetActive(false);
                    break;
				case Packs.PALETTE_TYPE.CUSTOM:
                    hSolid.SetActive(false);
                    hGradient.SetActive(false);
                    hPatern.SetActive(false);
                    hCustom.SetActive(true);
                    break;
			}

            // Shows only the buttons whose packs match the chosen type and hides all the others.
            for (int i = 0; i < buttons.Length; ++i)
			{
                if (buttons[i].packs.paletteType == type)
				{
                    buttons[i].gameObject.SetActive(true);
				}
				else
				{
                    buttons[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// models must hold at least one entry, because buttons[0] is marked as chosen.
		/// </summary>
		public void Load(PaletteLabelModel[] models)
		{
            buttons = new PaletteButton[models.Length];

            for (int i = 0; i < models.Length; ++i)
			{
                buttons[i] = CreatePaletteButton(models[i]);
			}

            // Clears every marker before setting one, so exactly one button shows as chosen.
            ResetButton();
            buttons[0].choosen.SetActive(true);

            ChangePallete(Packs.PALETTE_TYPE.SOLID);
		}

		private PaletteButton CreatePaletteButton(PaletteLabelModel model)
		{
            // The button prefab comes from the shared stock; scale and z are reset so the prefab's
            // transform does not skew the layout.
            GameObject buttonGO = Instantiate(Core.CController.Instance.stock.paletteButton, content);
            RectTransform rtrans = (RectTransform)buttonGO.transform;
            rtrans.localScale = new Vector3(1f, 1f, 1f);
            rtrans.anchoredPosition3D = new Vector3(rtrans.anchoredPosition3D.x, rtrans.anchoredPosition3D.y, 0.00f);

            PaletteButton paletteButton = buttonGO.GetComponent<PaletteButton>();
			paletteButton.packs = model.packs;
			paletteButton.icon.sprite = model.icon;
			paletteButton.label.text = model.name;

			// Captures paletteButton so each listener reports its own button.
			paletteButton.button.onClick.AddListener(() => OnPaletteButtonClick(paletteButton));
			return paletteButton;
		}

        private void OnPaletteButtonClick(PaletteButton btn)
		{
            if (OnPaletteSelected != null)
            {
                OnPaletteSelected(btn.packs);
            }

			// The event fires before the chosen marker moves, so handlers still see the old
			// marker.
			ResetButton();
			btn.choosen.SetActive(true);
		}

        public void ResetButton()
		{
            for (int i = 0; i < buttons.Length; ++i)
			{
                buttons[i].choosen.SetActive(false);
			}
		}

		void Update()
		{
			// This is because the first Unity's frame always has constant mouseClick;
			if (!ready)
			{
                ready = true;
                return;
			}

            if (Opened && Input.GetMouseButtonUp(0))
            {
                RectTransform rtrans = (RectTransform)transform;
                Vector2 position;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rtrans, Input.mousePosition, Camera.main, out position))
                {
                    if (Mathf.Abs(position.y) > rtrans.rect.height)
                    {
                    }
                }
            }
        }
	}
}
