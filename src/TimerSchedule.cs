/*
 * Runs action once after the given seconds of scaled time, in a coroutine on owner; the returned
 * Coroutine can stop it.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimerSchedule
{
    public static Coroutine Schedule(MonoBehaviour owner, float seconds, Action action)
    {
        return owner.StartCoroutine(ScheduleRoutine(seconds, action));
    }

    static IEnumerator ScheduleRoutine(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
