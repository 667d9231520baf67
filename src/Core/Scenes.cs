namespace ArtColoringBook.Core
{
    /// <summary>
    /// The scenes that have a scene controller; cried with SceneOpen and SceneClosed.
    /// </summary>
    public enum Scenes
    {
        Menu,
        Coloring,
        Share
    }
}
