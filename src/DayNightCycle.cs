/*
 * Turns the wall clock into a phase that loops from 0 to 1 every dayLength seconds, plus a cosine
 * fade that is 0 at phase 0 and 1 at phase 0.5.
 */
using System;
using UnityEngine;

public class DayNightCycle : MonoBehaviour
{
    public float dayLength = 10.0f;

    public static float CurrentTime { get; private set; }
    public static float DayNightFade { get; private set; }

    public void Update()
    {
        CurrentTime = Mathf.Repeat((float)DateTime.Now.TimeOfDay.TotalSeconds / dayLength, 1.0f);

        DayNightFade = Mathf.Cos((CurrentTime + 0.5f) * 2.0f * Mathf.PI) * 0.5f + 0.5f;

    }

}
