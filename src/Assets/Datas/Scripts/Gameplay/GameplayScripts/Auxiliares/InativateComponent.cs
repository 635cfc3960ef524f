/*
 * Counts time from Start and, once timeToFade seconds have passed, deactivates the whole
 * GameObject and then removes only this component.
 */
using UnityEngine;


public class InativateComponent : MonoBehaviour {
    //Esperar segundos sem editar as in-engine things
    private float secondsPassed;
    public float timeToFade = 2f;

    private void Start() {
        secondsPassed = 0;
    }

    private void Update() {
        secondsPassed += Time.deltaTime;

        if (secondsPassed >= timeToFade) {
            gameObject.SetActive(false);
            Destroy(this);
        }
    }
}
