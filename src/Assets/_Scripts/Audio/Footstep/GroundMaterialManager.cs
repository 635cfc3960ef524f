/*
 * Maps physics materials to the footstep audio clips configured for them in the inspector, through
 * one static instance. Awake builds a lookup dictionary from the serialized array, and
 * GetGroundMaterialData answers queries from it, so lookups only work once Awake has run. An entry
 * with no physics material becomes the fallback returned for a null material.
 */
using System.Collections.Generic;

using UnityEngine;

public class GroundMaterialManager : MonoBehaviour
{
    #region Structs

    [System.Serializable]
    public struct GroundMaterialData
    {
        public PhysicMaterial physicsMaterial;

        public AudioClip[] footstepClips;
    }

    #endregion

    #region Vars

    private static GroundMaterialManager instance;
    public static GroundMaterialManager Instance { get { return instance; } }

    [SerializeField]
    private GroundMaterialData[] groundMaterialData;

    /// <summary>
    /// If several entries have a null material, the last one in the array wins; if none does, this
    /// stays a default struct whose clip array is null.
    /// </summary>
    private GroundMaterialData defaultGroundMaterialData;

    private Dictionary<PhysicMaterial, GroundMaterialData> dictionaryGroundMaterialData;

    #endregion

    #region Methods

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // The duplicate still builds its own dictionary, but Instance keeps pointing at the
            // first one registered.
            Debug.LogWarning("[GroundMaterialManager] GroundMaterialManager has multiple instances and it should have only one.", this);
        }
        dictionaryGroundMaterialData = new Dictionary<PhysicMaterial, GroundMaterialData>();
        if (groundMaterialData != null)
        {
            for (int i = 0; i < groundMaterialData.Length; i++)
            {
                if (groundMaterialData[i].physicsMaterial != null)
                {
                    if (dictionaryGroundMaterialData.ContainsKey(groundMaterialData[i].physicsMaterial) == false)
                    {
                        dictionaryGroundMaterialData[groundMaterialData[i].physicsMaterial] = groundMaterialData[i];
                    }
                    else
                    {
                        // The first entry for a material is kept and any later duplicates are
                        // ignored.
                        Debug.LogWarning("[GroundMaterialManager] Multiple GroudMaterialData for PhysicMaterial: " + groundMaterialData[i].physicsMaterial, this);
                    }
                }
                else
                {
                    defaultGroundMaterialData = groundMaterialData[i];
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the static reference, so destroying a duplicate does
        // not unregister the original.
        if (instance == this)
        {
            instance = null;
        }
    }

    public GroundMaterialData GetGroundMaterialData(PhysicMaterial physicMaterial)
    {
        if (physicMaterial != null)
        {
            if (dictionaryGroundMaterialData.ContainsKey(physicMaterial))
            {
                return dictionaryGroundMaterialData[physicMaterial];
            }
            else
            {
                Debug.LogWarning("[GroundMaterialManager] There is no GroundMaterialData for PhysicMaterial: " + physicMaterial, physicMaterial);
            }
            // An unknown material gets an empty struct with null clips, not the default data, so
            // callers must handle a null footstepClips.
            return new GroundMaterialData();
        }
        else
        {
            return defaultGroundMaterialData;
        }
    }

    #endregion
}
