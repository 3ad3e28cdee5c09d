// Stand-in for the Unity engine: Graphics and Gizmos (nothing is drawn).
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>Copies the source's pixels into the target, scaled to its size.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source != null && dest != null) dest.m_Pixels = source.Sample(dest.width, dest.height);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
