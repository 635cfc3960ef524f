/*
 * On activation, it switches the exploration camera mode, optionally resets the camera speeds,
 * then completes.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
public class ChangeCameraSettingGameAction : MonoBehaviour
{
    [SerializeField]
    private CameraController.ExplorationCameraSetting cameraMode = default;
    [SerializeField]
    private bool resetCameraSpeeds = default;
    [SerializeField]
    private float resetCameraSpeedPosSpeedParam = 0.25f;
    [SerializeField]
    private float resetCameraSpeedAngleSpeedParam = 2;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        // Only BirdView selects the bird-view camera; every other setting value falls through to
        // the third-person camera.
        if(cameraMode == CameraController.ExplorationCameraSetting.BirdView)
        {
            CameraController.Instance.ActivateBirdViewCamera();
        }
        else
        {
            CameraController.Instance.ActivateThirdPersonCamera();
        }

        if (resetCameraSpeeds)
        {
            // The defaults pass a position speed of 0.25 and an angle speed of 2 unless they are
            // changed in the inspector.
            CameraController.Instance.ResetCameraSpeeds(resetCameraSpeedPosSpeedParam, resetCameraSpeedAngleSpeedParam);
        }


        gameAction.Done();
    }
}
