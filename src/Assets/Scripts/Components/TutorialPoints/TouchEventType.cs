// Kind of touch event a tutorial point waits for; CameraGoAndBack points stay enabled after they end.
public enum TouchEventType
{
    None,
    CameraGoAndBack
}
