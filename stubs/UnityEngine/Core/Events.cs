// Stand-in for Unity (UnityEngine.Events, UnityEngine.Assertions): UnityAction delegates and the Assert namespace.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
