/*
 * Popup that shows the picker's color live while it is open and, on apply, passes that color to a
 * listener and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using ArtColoringBook.Menu.Popups;

public class ColorPicker : CPopup {
    public delegate void ApplyColor(ColorPicker sender, Color color);

    public ApplyColor onApplyColor;
    public ExampleColorReceiver picker;
    public Image sampleImage;
    public Button applyButton;

    /// <summary>
    /// OnOpen sets this and OnClose clears it; Update refreshes the sample only while it is set.
    /// </summary>
    private bool _active = false;

    protected override void Init() {
        applyButton.onClick.AddListener(handleNewColor);
    }

    protected override void OnClose() {
        _active = false;
    }

    protected override void OnOpen() {
        _active = true;
    }

    protected override void Update() {
        base.Update();
        if (!_active) return;

        sampleImage.color = picker.color;
    }

    protected void handleNewColor() {
        // Does nothing while the popup reports it is not interactable.
        if (!Interactable) return;

        if (onApplyColor != null) onApplyColor(this, picker.color);
        Close();
    }
}
