/*
 * Ki pickup that spins each frame, waits until the player comes within minDistanceToFollow, then
 * homes in with a speed that grows every frame. Touching a trigger tagged Player grants count Ki,
 * plays the pickup sound, attaches a particle effect to the player's effect holder and destroys
 * the orb.
 */
using UnityEngine;

public class KiOrbComponent : MonoBehaviour {

    [SerializeField]
    private float startVelocity = 0.0f;
    [SerializeField]
    private float rotationVelocity = 0.12f;  //utilizado para deixar a rotação mais lenta ou mais rápida
    [SerializeField]
    private float minDistanceToFollow = 6f;  //menor distância para começar a seguir o personagem
    [SerializeField]
    private float acceleration = 0.1f;  //aceleração do orb
    [SerializeField]
    private int count = 1;    //amount of KI that the orb will give when picked
    [SerializeField]
    private AudioClip pickupAudio;

    private float velocity;
    private bool activeFollow = false;


    void Awake() {
        velocity = startVelocity;
    }

   void LateUpdate() {
        transform.Rotate(Vector3.up, rotationVelocity);

        // Once activeFollow is set it is never cleared, so the orb keeps chasing even if the
        // player moves back out of range.
        if (!activeFollow) {
            verifyIfPlayerIsNearby();
        }

        if (activeFollow) {
            followTarget();
        }
    }

    void OnTriggerEnter(Collider c) {
        if (c.tag == Tags.Player.ToString()) {
            PlayerController.Instance.GetCharacterComponent().AddKi(count);

            IndependentSFXPlayers.Instance.PlayAudioClip(pickupAudio, transform.position, 0.0f);

            GameObject kiOrbFXGO = ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.KIORBFX, false);
            kiOrbFXGO.transform.parent = PlayerComponent.Instance.EffectFXHolder.transform;
            kiOrbFXGO.transform.localPosition = Vector3.zero;

            Destroy(this.gameObject);
        }
    }

    private void verifyIfPlayerIsNearby() {
        float distance = 0.0f;

        distance = Vector3.Distance(PlayerController.Instance.transform.position, this.transform.position);

        if (distance <= minDistanceToFollow) {
            activeFollow = true;
        }
    }

    private void followTarget() {
        Vector3 followPoint = PlayerController.Instance.transform.position + (Vector3.up * PlayerController.Instance.GetCharacterComponent().getHeight());
        float distToMove = Vector3.Distance(followPoint, transform.position);
        // The step is clamped to the remaining distance so the orb lands on the follow point
        // instead of overshooting and jittering around it.
        float distToMoveForThisFrame = Mathf.Clamp(velocity * Time.deltaTime, 0.0f, distToMove);

        transform.position = transform.position + (Vector3.Normalize(followPoint - transform.position) * distToMoveForThisFrame);

        // Acceleration is added per frame, not per second: with startVelocity 0 and acceleration
        // 0.1, speed reaches 1 unit per second after 10 frames.
        velocity += acceleration;
    }
}
