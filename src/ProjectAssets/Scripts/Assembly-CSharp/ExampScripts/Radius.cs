/*
 * Moves this object around orbit on the horizontal plane. Start measures their x-z distance as the
 * radius. While horizontal input is held, the orbit object yaws, and this object is placed at the
 * matching angle and turned to face it. Debug lines show a circle of that radius at the world
 * origin, its two axes, and a line to orbit.
 */
using UnityEngine;

public class Radius : MonoBehaviour
{
    public Transform orbit;
    public float speed = 5.0f;

    private float radius = 1f;
    private float currentAngle;
    private Vector3 mainPosition;

    // Use this for initialization
    void Start()
    {
        float dx = Mathf.Abs(orbit.position.x - this.transform.position.x);
        float dy = Mathf.Abs(orbit.position.z - this.transform.position.z);
         // Only x and z count and y is ignored, so a point 3 to the right and 4 forward gives a
         // radius of 5.
         radius= Mathf.Sqrt(Mathf.Pow(dx, 2) + Mathf.Pow(dy, 2));
        mainPosition = this.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        DrawCircle(radius);
        if(Input.GetAxisRaw("Horizontal")!=0)
        {
            orbit.Rotate(0, Input.GetAxis("Horizontal"), 0);
            float t = orbit.eulerAngles.y;
            // Euler y lies between 0 and 360 degrees, so a yaw of 90 sends -90, which setAngle
            // turns into -π/2 radians.
            setAngle(-t);
            transform.LookAt(orbit);
        }
        if(currentAngle >= 360)
        {
            currentAngle = 0;
        }
        if (currentAngle < 0)
        {
            currentAngle = 359;
        }

        Debug.DrawLine(this.transform.position, orbit.position, Color.green);
    }

    public void DrawCircle(float r)
    {
        Vector3 p1 = Vector3.zero;
        
        // Steps of 0.1 radians run slightly past a full turn and give about 64 points; the first
        // point only sets p1 and draws nothing.
        for (float i = 0; i < 2 * Mathf.PI + 0.1f; i += 0.1f)
        {
            
            float xf = r*Mathf.Cos(i);
            float yf = r*Mathf.Sin(i);
            Vector3 p2 = new Vector3(xf, 0, yf);
            if (p1 != Vector3.zero)
            {
                
               
                
                Debug.DrawLine(p1, p2, Color.blue);
                
            }
            
            p1 = p2;
        }

        Vector3 p4 = Vector3.zero;
        Vector3 p5 = Vector3.zero;
        p4.x += radius;
        p5.x -= radius;
        Debug.DrawLine(p4, p5, Color.yellow);

        p4 = Vector3.zero;
        p5 = Vector3.zero;
        p4.z += radius;
        p5.z -= radius;
        Debug.DrawLine(p4, p5, Color.red);
    }

    public void setAngle(float angle)
    {
        angle = angle *Mathf.Deg2Rad;
        this.transform.position = TransformUtils.positionAround3D(orbit.position, mainPosition, radius, angle);
    }

    public float getAngle()
    {
        float result = 0;
        float y = (orbit.position.y - this.transform.position.y) / radius;

        Debug.Log(y);
        return result;
    }



}
