using UnityEngine;

/// <summary>
/// Keeps whether the game's sound is on, in PlayerPrefs.
/// </summary>
public class SoundManager : MonoBehaviour
{
    protected const string SoundKey = "Sound";

    public static SoundManager Instance { get; private set; }

    /// <summary>
    /// On unless the player switched it off.
    /// </summary>
    public bool IsSoundEnabled
    {
        get { return PlayerPrefs.GetInt(SoundKey, 1) == 1; }
    }

    protected void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Switches the sound off when on and on when off.
    /// </summary>
    public void ToggleSound()
    {
        PlayerPrefs.SetInt(SoundKey, IsSoundEnabled ? 0 : 1);
        PlayerPrefs.Save();
    }
}
