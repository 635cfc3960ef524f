/*
 * A spinning pickup waits until the player comes within range, then homes toward a point at
 * character height above the player at a steadily rising speed. On touching the player it adds
 * money scaled by the player's multiplier, plays a sound, attaches an effect to the player and
 * destroys itself. Once follow mode is switched on, nothing switches it off.
 */
using UnityEngine;

public class MonComponent : MonoBehaviour
{
    #region SerializeFields
    [SerializeField]
    private float startVelocity;
    [SerializeField]
    float rotationVelocity = 0.12f;
    [SerializeField]
    private float minDistanceToFollow = 6.0f;
    [SerializeField]
    float acceleration = 0.1f;
    [SerializeField]
    int count = 1;
    [SerializeField]
    AudioClip pickupAudio;
    #endregion

    #region PrivateProps
    private float velocity;
    private bool activeFollow;
    #endregion

    #region Unity
    void Awake()
    {
        velocity = startVelocity;
    }

    void LateUpdate()
    {
        transform.Rotate(Vector3.forward, rotationVelocity);
        // The range check runs before the follow step, so following starts on the same frame the
        // player comes in range.
        if (!activeFollow)
        {
            verifyIfPlayerIsNearby();
        }
        if (activeFollow)
        {
            followTarget();
        }
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.tag == Tags.Player.ToString())
        {
            PlayerComponent player = PlayerController.Instance.getPlayerComponent();

            // For example, count 1 with a multiplier of 1.5 gives RoundToInt(1.5) = 2.
            player.AddMon(Mathf.RoundToInt(player.MoneyCollectGainMultiplier * count));

            IndependentSFXPlayers.Instance.PlayAudioClip(pickupAudio, transform.position, 0);
            GameObject particle = ParticlesController.Instance.CreateParticle(ParticlesController.ParticleType.MONFX, false);
            particle.transform.parent = PlayerComponent.Instance.EffectFXHolder.transform;
            particle.transform.localPosition = Vector3.zero;
            Destroy(gameObject);
        }
    }
    #endregion
    #region privateMethods
    private void verifyIfPlayerIsNearby()
    {
        float distance = Vector3.Distance(PlayerController.Instance.transform.position, transform.position);

        if (distance <= minDistanceToFollow)
        {
            activeFollow = true;
        }
    }
    private void followTarget()
    {
        Vector3 target = PlayerController.Instance.transform.position + (Vector3.up * PlayerController.Instance.GetCharacterComponent().getHeight());
        float distance = Vector3.Distance(target, transform.position);

        // Clamping to the remaining distance stops the pickup from overshooting the target.
        float distanceToMove = Mathf.Clamp(velocity * Time.deltaTime, 0, distance);

        transform.position += Vector3.Normalize(target - transform.position) * distanceToMove;
        // Acceleration is added once per frame and is not scaled by Time.deltaTime.
        velocity += acceleration;
    }
    #endregion
}
