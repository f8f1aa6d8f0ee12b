using UnityEngine;

/// <summary>
/// Runs an InvokeSchedule on a behaviour: once after invokeTime, or repeating every
/// invokeRepeatTime when that is above zero.
/// </summary>
public static class InvokeScheduleExtensions
{
    public static void InvokeFromSchedule(this MonoBehaviour behaviour, InvokeSchedule schedule)
    {
        if (schedule.invokeRepeatTime > 0)
        {
            behaviour.InvokeRepeating(schedule.methodName, schedule.invokeTime, schedule.invokeRepeatTime);
        }
        else
        {
            behaviour.Invoke(schedule.methodName, schedule.invokeTime);
        }
    }
}
