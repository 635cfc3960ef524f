// Stand-in for CodeStage's Advanced FPS Counter (CodeStage.AdvancedFPSCounter): a counter that SwitchCounter turns on and off.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode
    {
        Disabled,
        Background,
        Normal
    }

    public class AFPSCounter : MonoBehaviour
    {
        public OperationMode OperationMode = OperationMode.Normal;

        public void SwitchCounter()
        {
            OperationMode = OperationMode == OperationMode.Disabled ? OperationMode.Normal : OperationMode.Disabled;
        }
    }
}
