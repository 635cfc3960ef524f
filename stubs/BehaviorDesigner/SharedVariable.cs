// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): shared variables a tree holds by name.
namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public string Name { get; set; }
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        public T Value { get; set; }
    }

    public class SharedBool : SharedVariable<bool>
    {
        public static implicit operator SharedBool(bool value)
        {
            return new SharedBool { Value = value };
        }
    }
}
