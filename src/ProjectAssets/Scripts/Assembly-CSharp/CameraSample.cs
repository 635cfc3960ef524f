/*
 * Makes the camera follow a target each frame: it copies the target's pose, steps back and up in
 * the target's own frame, then aims at it. Other methods move and turn the target from input axes
 * and create child objects under a reference transform.
 */
using UnityEngine;

public class CameraSample : MonoBehaviour
{

    public Transform target;
    public Transform fixedTargetReference;

    public float distance;
    public float height;

    public float speedMove = 10;

    // Update is called once per frame
    void Update()
    {
        lookTarget();
    }


    /// <summary>
    /// Parents a new object under fixedTargetReference, copying that reference's local position and
    /// rotation into the child's local position and rotation.
    /// </summary>
    Transform createEmpty(string name = "EMPTY")
    {
        Transform pTransform = new GameObject(name).transform;
        pTransform.parent = fixedTargetReference;
        pTransform.localPosition = fixedTargetReference.localPosition;
        pTransform.localRotation = fixedTargetReference.localRotation;
        return pTransform;
    }




    void move()
    {
        float l_X_Axis_1 = Input.GetAxis("L_XAxis_1");
        float l_Y_Axis_1 = Input.GetAxis("L_YAxis_1");

        Vector3 direction = Vector3.zero;



        if (l_X_Axis_1 != 0 || l_Y_Axis_1 != 0)
        {
            direction = new Vector3(l_X_Axis_1 * -1, 0, l_Y_Axis_1);
        }

        Rotate(direction);

        target.Translate(Input.GetAxisRaw("Horizontal") * Time.deltaTime * speedMove * 10, 0, Input.GetAxisRaw("Vertical") * Time.deltaTime * speedMove * 10, Space.Self);
    }



    void lookTarget()
    {
        this.transform.position = target.transform.position;
        this.transform.rotation = target.transform.rotation;
        // The offset is in the camera's own space, which now matches the target's, so distance 5
        // and height 2 put the camera 5 units along the target's -x axis and 2 along its up axis.
        this.transform.Translate(-distance, height, 0);
        this.transform.LookAt(target);
    }

    void Rotate(Vector3 direction)
    {
        var turnAngle = TransformUtils.smothRotation(target.rotation, target.forward, 1);
        target.GetComponent<Rigidbody>().MoveRotation(turnAngle);
    }


}
