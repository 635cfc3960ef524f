/// <summary>
/// Two touch event kinds: None and CameraGoAndBack.
/// </summary>
public enum TouchEventType
{
    None,
    CameraGoAndBack
}
