// Stand-in for Behavior Designer's built-in task SendMessage (BehaviorDesigner.Runtime.Tasks.Basic.UnityGameObject), as graph assets use it.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Basic.UnityGameObject
{
    public class SendMessage : Action
    {
        public GameObject targetGameObject;
        public string message;
        public object value;

        // Sends the message with its value (if any) to the target, or to the tree's own object.
        public override TaskStatus OnUpdate()
        {
            GameObject target = targetGameObject ?? gameObject;
            if (value == null)
            {
                target.SendMessage(message);
            }
            else
            {
                target.SendMessage(message, value);
            }
            return TaskStatus.Success;
        }
    }
}
