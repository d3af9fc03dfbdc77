// Stand-in for the Unity engine's tilemap module (UnityEngine.Tilemaps): a tilemap keeps its colour; no tiles are drawn.
namespace UnityEngine.Tilemaps
{
    public sealed class Tilemap : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
