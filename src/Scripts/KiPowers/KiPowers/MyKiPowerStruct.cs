/*
 * Serializable pair of a ki power id and its level, limited to 1–5 in the inspector.
 */
using System;
using UnityEngine;

namespace KiPowers
{
    [Serializable]
    public class MyKiPowerStruct
    {
        public KiPowerBase.IdEnum id;
        [Range(1, 5)]
        public int level;
    }
}
