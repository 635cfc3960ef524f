/*
 * Fades a renderer's material alpha down every frame and destroys this GameObject once the alpha
 * reaches zero, or straight away when no renderer is set.
 */
using UnityEngine;

public class RemoveObjectComponent : MonoBehaviour {

    const float AMOUNT_FADE = 2f;
    Color color;
    Renderer targetRenderer;
    
	void Awake () {
        targetRenderer = GetComponent<Renderer>();
	}

    public void SetTargetRenderer(Renderer target)
    {
        targetRenderer = target;
        if (targetRenderer != null)
        {
            // The starting colour is read here, so the fade begins from the target's current
            // alpha.
            color = targetRenderer.material.color;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (targetRenderer != null) {

            // At 2 units per second, an alpha of 1 reaches zero after half a second.
            color.a -= AMOUNT_FADE * Time.deltaTime;
            if (color.a > 0)
            {
                targetRenderer.material.color = color;
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Debug.LogWarning("[RemoveObjectComponent] There is no target renderer on " + this.name, this);
            Destroy(gameObject);
        }


        
    }
}
