/*
 * Spins a pickup around the vertical axis each physics step and, while the player is within
 * minDistanceToFollow, moves it with iTween toward the player. A trigger tagged Player destroys
 * it.
 */
using UnityEngine;

public class KobanComponent : MonoBehaviour {
    [SerializeField]
    private float rotationVelocity = 0.12f;  //utilizado para deixar a rotação mais lenta ou mais rápida
    [SerializeField]
    private float minDistanceToFollow = 6f;  //menor distância para começar a seguir o personagem
    [SerializeField]
    private float moveVelocity = 2f;
    [SerializeField]
    private float moveVelocityAditionalValue = 0.05f;

	void FixedUpdate () {
        transform.Rotate(Vector3.up, rotationVelocity);	
        verifyIfPlayerIsNearby();
	}

    void OnTriggerEnter(Collider c) {
        if (c.tag == Tags.Player.ToString()) {
            Destroy(this.gameObject);
        }
    }

    private void verifyIfPlayerIsNearby() {
        float distance = 0.0f;

        distance = Vector3.Distance(PlayerController.Instance.transform.position, this.transform.position);
        
        if (distance <= minDistanceToFollow) {
            followTarget();
        }
    }

    private void followTarget() {
        Vector3 playerPosition = PlayerController.Instance.transform.position;
        // The target sits getHeight() above the player's position, so the pickup flies at the body
        // rather than the feet.
        Vector3 followPoint = new Vector3(playerPosition.x, PlayerController.Instance.transform.position.y + PlayerController.Instance.GetCharacterComponent().getHeight(), PlayerController.Instance.transform.position.z);
        iTween.MoveUpdate(this.gameObject, followPoint, moveVelocity);
        // moveVelocity is passed as iTween's move time, so shrinking it each followed step speeds
        // the catch-up: 2 falls to 1 after 20 steps.
        moveVelocity -= moveVelocityAditionalValue;
    }
}
