/*
 * MonoBehaviour whose constructor and AccumulateXP method both have empty bodies.
 */
using UnityEngine;

public class ExperienceService : MonoBehaviour
{
    public ExperienceService()
    {

    }

    public void AccumulateXP(float aumont)
    {

    }
}
