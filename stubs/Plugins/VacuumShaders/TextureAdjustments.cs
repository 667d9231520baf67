// Stand-in for the VacuumShaders texture plugin (VacuumShaders.TextureAdjustments): the namespace the game imports.
namespace VacuumShaders.TextureAdjustments
{
    /// <summary>
    /// The game imports this namespace but calls nothing in it; a namespace exists in a compiled
    /// assembly only through its types, so this empty type keeps the import valid.
    /// </summary>
    internal static class TextureAdjustmentsNamespace
    {
    }
}
