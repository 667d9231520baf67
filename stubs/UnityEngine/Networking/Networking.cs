// Stand-in for the Unity engine: UnityEngine.Networking (nothing in it is called; the namespace exists for a using).
namespace UnityEngine.Networking
{
    /// <summary>Placeholder so that `using UnityEngine.Networking;` compiles; the game calls nothing here.</summary>
    internal static class NetworkingPlaceholder
    {
    }
}
