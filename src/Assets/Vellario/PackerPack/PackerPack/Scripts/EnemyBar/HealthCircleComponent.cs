/*
 * Drives a circular health bar, and optionally a Ki bar, by writing ratios into material cutoff
 * values on one mesh. Each frame "_Cutoff" snaps to the current ratio while "_Cutoff2" trails down
 * toward it, showing recent loss. The character read is the observed object's CharacterComponent,
 * or the player's when none is set. LateUpdate pins the world rotation to 45 degrees about the
 * vertical axis so the circle ignores its parent's turning.
 */
using System;
using UnityEngine;

public class HealthCircleComponent : MonoBehaviour {
    [SerializeField]
    private GameObject observed;
    [SerializeField]
    private MeshRenderer meshRenderer;
    [SerializeField]
    private int healthMaterialIndex; 
    [SerializeField]
    private int healthBgMaterialIndex;
    [SerializeField]
    private int kiMaterialIndex; 
    [SerializeField]
    private int kiBgMaterialIndex;
    [SerializeField]
    private bool showKiUi = true;
    [Range(0.1f, 5.0f)]
    [SerializeField]
    private float smoothFactor = 5.0f;

    private Material healthMaterial;
    private Material healthBgMaterial;
    private Material kiMaterial;
    private Material kiBgMaterial;

    private float healthBgValue;
    private float kiBgValue;
    private CharacterComponent character;
    private Quaternion startRotation;

    private void Awake() {
        startRotation = Quaternion.AngleAxis(45, Vector3.up);
        if (meshRenderer != null) {
            // The material indices are inspector values and must be valid for this mesh's material
            // array.
            healthMaterial = meshRenderer.materials[healthMaterialIndex];
            healthBgMaterial = meshRenderer.materials[healthBgMaterialIndex];

            if (showKiUi) {
                kiMaterial = meshRenderer.materials[kiMaterialIndex];
                kiBgMaterial = meshRenderer.materials[kiBgMaterialIndex];
            }
        }
    }

    private void Start() {
        if (observed == null) {
            character = PlayerController.Instance.GetCharacterComponent();
            Initialize();
        } else {
            character = observed.GetComponent<CharacterComponent>();
            Initialize();
        }
    }

    private void Initialize() {
        if (healthMaterial != null && healthBgMaterial != null) {
            float healthValue = (character.GetHealth() / character.TotalHealth);
            healthMaterial.SetFloat("_Cutoff", healthValue);
            // Starting the trailing value at the current ratio means no slide shows on the first
            // frame.
            healthBgValue = healthValue;
        }

        if (showKiUi && kiMaterial != null && kiBgMaterial != null) {
            float kiValue = character.GetKi() / character.TotalKi;
            kiMaterial.SetFloat("_Cutoff", kiValue);
            kiBgValue = kiValue;
        }
    }

    void Update() {
        if (healthMaterial != null && healthBgMaterial != null) {
            float healthValue = (character.GetHealth() / character.TotalHealth);
            healthMaterial.SetFloat("_Cutoff", healthValue);

            // The trailing value drops by (gap + smoothFactor) × deltaTime, so larger gaps close
            // faster: health falling from 1 to 0.6 with smoothFactor 5 at 0.02 s per frame moves
            // it to 0.892, then 0.786.
            float lerpAmount = ((healthBgValue - healthValue) + smoothFactor) * Time.deltaTime;
            // The lower clamp keeps it from passing the current ratio, and if the ratio rises
            // above it the clamp lifts it straight to that ratio.
            healthBgValue = Mathf.Clamp(healthBgValue - lerpAmount, healthValue, 1f);
            healthMaterial.SetFloat("_Cutoff2", healthBgValue);
        }

        if (showKiUi && kiMaterial != null && kiBgMaterial != null) {
            float kiValue = character.GetKi() / character.TotalKi;
            kiMaterial.SetFloat("_Cutoff", kiValue);

            float lerpAmount = ((kiBgValue - kiValue) + smoothFactor) * Time.deltaTime;
            kiBgValue = Mathf.Clamp(kiBgValue - lerpAmount, kiValue, 1f);
            kiMaterial.SetFloat("_Cutoff2", kiBgValue);
        }
    }

    void LateUpdate() {
        transform.rotation = startRotation;
    }
}
