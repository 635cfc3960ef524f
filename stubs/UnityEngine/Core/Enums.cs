// Stand-in for Unity (UnityEngine): small enums (SendMessageOptions, PrimitiveType, Space).
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
