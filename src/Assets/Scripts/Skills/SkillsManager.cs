/*
 * Singleton registry of skill data. The first instance's Awake indexes the serialized SkillData
 * array by each entry's GetId, and price and level lookups read from that dictionary. MySkillSetup
 * is a serializable pairing of a skill id and a level.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MySkillSetup
{
    public SkillData.IdEnum id;

    public int level;
}



public class SkillsManager : MonoBehaviour
{
    static SkillsManager instance;              

    [SerializeField] SkillData[] skillsSetup;


    Dictionary<SkillData.IdEnum, SkillData> skills;

    public static SkillsManager Instance
    {
        get { return instance; }
    }

    public Dictionary<SkillData.IdEnum, SkillData> Skills
    {
        get { return skills; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            skills = new Dictionary<SkillData.IdEnum, SkillData>();
            // Dictionary.Add throws on a duplicate id, so every entry needs its own id.
            System.Array.ForEach(skillsSetup, element => Skills.Add(element.GetId() , element));
        }
 
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }           
    }

    public int GetPrice(SkillData.IdEnum id)
    {
        // The indexer throws KeyNotFoundException for an id not in skillsSetup. On an instance
        // that was not first, skills is never built.
        return Skills[id].GetPrice();
    }

    public int GetUpgradePrice(SkillData.IdEnum id, int toLevel)
    {
        return Skills[id].GetUpgradePrice(toLevel);
    }

    public int GetMaxLevelOfSkill(SkillData.IdEnum id)
    {
        return Skills[id].GetMaxLevel();
    }

}
