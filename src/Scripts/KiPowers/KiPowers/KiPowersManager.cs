/*
 * Scene singleton that maps each ki power id to its prefab and answers cost, price and sprite
 * queries by asking that prefab. Awake fills the map from the inspector array, so the queries and
 * InstantiateKiPower work only after the first instance has woken. A second instance logs a
 * warning and keeps a null dictionary. InstantiateKiPower clones the prefab, calls Setup with the
 * level, then calls AttachOwner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KiPowers
{
    public class KiPowersManager : MonoBehaviour
    {
        private static KiPowersManager instance = null;
        [SerializeField] private KiPowerInspectorStruct[] kiPowersSetup = null;
        private Dictionary<KiPowerBase.IdEnum, KiPowerBase> kiPowersDictionary = null;
        public Dictionary<KiPowerBase.IdEnum, KiPowerBase> KiPowersDictionary
        {
            get { return kiPowersDictionary; }
        }

        public static KiPowersManager Instance
        {
            get { return instance; }
        }

        public void Awake()
        {
            if (instance == null)
            {
                instance = this;

                kiPowersDictionary = new Dictionary<KiPowerBase.IdEnum, KiPowerBase>();
                // Dictionary.Add throws on a repeated id, so each id may appear only once in
                // kiPowersSetup.
                Array.ForEach(kiPowersSetup, element =>
                {
                    kiPowersDictionary.Add(element.id, element.prefab);
                });
            }
            else
            {
                Debug.LogWarning("[KiPowersManager] KiPowersManager has multiple instances and it should have only one.", this);
            }
        }

        public void OnDestroy()
        {
            // Clears the static only when this object is the registered one. Destroying a
            // duplicate therefore leaves the live manager in place.
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an id with no configured prefab. The same
        /// holds for every lookup below.
        /// </summary>
        public int GetKiCost(KiPowerBase.IdEnum id, int atLevel)
        {
            return kiPowersDictionary[id].GetKiCost(atLevel);
        }

        public int GetPrice(KiPowerBase.IdEnum id)
        {
            return kiPowersDictionary[id].GetPrice();
        }

        public int GetUpgradePrice(KiPowerBase.IdEnum id, int toLevel)
        {
            return kiPowersDictionary[id].GetUpgradePrice(toLevel);
        }

        public string GetActiveSpriteName(KiPowerBase.IdEnum id)
        {
            return kiPowersDictionary[id].GetActiveSpriteName();
        }

        /// <summary>
        /// Setup receives the level before AttachOwner links the owner, and the clone is returned
        /// to the caller.
        /// </summary>
        public GameObject InstantiateKiPower(KiPowerBase.IdEnum id, int level, GameObject owner)
        {
            //Instantiate;
            GameObject go = Instantiate(kiPowersDictionary[id].gameObject);

            //Setup;
            go.GetComponent<KiPowerBase>().Setup(level);

            //Attach;
            go.GetComponent<KiPowerBase>().AttachOwner(owner);

            return go;
        }

        /// <summary>
        /// Inspector row pairing an id with the prefab whose KiPowerBase component answers queries
        /// for that id.
        /// </summary>
        [Serializable]
        private struct KiPowerInspectorStruct
        {
            public KiPowerBase.IdEnum id;
            public KiPowerBase prefab;
        }
    }
}
