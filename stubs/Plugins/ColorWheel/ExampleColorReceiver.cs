// Stand-in for the colour-wheel widget (ExampleColorReceiver): the colour picked on the wheel.
using UnityEngine;

/// <summary>The colour wheel's receiver: color is the picked colour (the player's pick command sets it).</summary>
public class ExampleColorReceiver : MonoBehaviour
{
    public Color color = Color.white;
}
