/*
 * Cross-fades two particle systems: base emission rates taken at Start are scaled by DayNightFade
 * for day and by its complement for night, so fade 0.25 gives a quarter and three quarters.
 */
using UnityEngine;

public class TimeOfDayParticles : MonoBehaviour
{
    public ParticleSystem dayParticles;
    public ParticleSystem nightParticles;

    private float dayRate;
    private float nightRate;

    // Use this for initialization
    void Start()
    {
        dayRate = dayParticles.emissionRate;
        nightRate = nightParticles.emissionRate;
    }

    // Update is called once per frame
    void Update()
    {
        dayParticles.emissionRate = dayRate * DayNightCycle.DayNightFade;
        nightParticles.emissionRate = nightRate * (1.0f - DayNightCycle.DayNightFade);
    }
}
