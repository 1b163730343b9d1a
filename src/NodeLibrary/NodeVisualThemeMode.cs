/*
 * Chooses between the dark and light visual themes for nodes.
 */
namespace EVLAZA.NodeLibrary
{
    public enum NodeVisualThemeMode
    {
        Dark,
        Light
    }
}
