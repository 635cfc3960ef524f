/*
 * Spawns a floating text label from a prefab above a target object, or at a random spot when there
 * is no target. Both overloads turn a world point into viewport coordinates through the main
 * camera, add random jitter, clamp the result inside the screen edges, and clone the prefab there
 * with the given text. Nothing is spawned while floatingPointActive is false.
 */
using UnityEngine;

public class FloatingPointsController : MonoBehaviour
{
    public GameObject floatPointsPrefab;
    public bool floatingPointActive = true;


    public void Display(GameObject targetObject, string tex, float viewportOffsetHeight = 0)
    {
        try
        {
            if (floatingPointActive == true)
            {


                // With no target, the text is still shown, at a random position from the other
                // overload, and an error is logged.
                if (targetObject == null)
                {
                    Display(tex);
                    Debug.LogError("targetObject was null");
                    return;
                }
                Vector3 screenPoint = Camera.main.WorldToViewportPoint(targetObject.transform.position);
                screenPoint.y = screenPoint.y + viewportOffsetHeight;
                // The x value spreads ±0.03 around the target and is kept between 0.05 and 0.95;
                // for x = 0.5 the label lands between 0.47 and 0.53.
                float posx = Mathf.Clamp((screenPoint.x - 0.03f) + Random.Range(0.00f, 0.06f), 0.05f,0.95f);
                // The label is raised 0.1 to 0.2 above the target and capped at 0.90; for y = 0.5
                // with no offset it lands between 0.6 and 0.7.
                float posy = Mathf.Clamp(screenPoint.y + Random.Range(0.1f, 0.2f),0.05f,0.90f);
                
                // The position is in viewport units with z at 0, the space that a GUIText
                // positions in.
                GameObject newFloatingPoints = Instantiate(floatPointsPrefab, new Vector3(posx, posy, 0.00f), Quaternion.identity) as GameObject;
                newFloatingPoints.GetComponent<FloatingPointsComponent>().IsClone = true;
                newFloatingPoints.GetComponent<GUIText>().text = tex;
            }
        }
        catch (System.Exception ex)
        {
            // Any exception, including one from the null-target path, is logged as a warning and
            // no label is made.
            Debug.LogWarning("Error " + ex.Message.ToString());
        }
    }
    public void Display(string tex, float viewportOffsetHeight = 0)
    {
        if (floatingPointActive == true)
        {
            // A random world point in a 2×2×2 cube at the origin stands in for a target; its
            // screen position depends on where the main camera looks.
            Vector3 targetObject = new Vector3(Random.Range(0.00f, 2.00f), Random.Range(0.00f, 2.00f), Random.Range(0.00f, 2.00f));


            Vector3 screenPoint = Camera.main.WorldToViewportPoint(targetObject);
            screenPoint.y = screenPoint.y + viewportOffsetHeight;

            float posx = Mathf.Clamp((screenPoint.x - 0.03f) + Random.Range(0.00f, 0.06f), 0.05f,0.95f);
            float posy = Mathf.Clamp(screenPoint.y + Random.Range(0.1f, 0.2f),0.05f,0.90f);

            GameObject newFloatingPoints = Instantiate(floatPointsPrefab, new Vector3(posx, posy, 0.00f), Quaternion.identity) as GameObject;
            newFloatingPoints.GetComponent<FloatingPointsComponent>().IsClone = true;
            newFloatingPoints.GetComponent<GUIText>().text = tex;
        }
    }
}
