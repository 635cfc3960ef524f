// Stand-in for Unity (UnityEngine): Light (a Behaviour holding its values) and RenderSettings.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public float range = 10f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
