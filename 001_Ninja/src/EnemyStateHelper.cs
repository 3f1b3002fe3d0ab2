/*
 * Groups enemy states: Running, Jumping, PushingOut and PreRunning count as active, and the same
 * set without Running counts as moving hard.
 */
using UnityEngine;

public static class EnemyStateHelper
{
    public static bool IsActiveState(this EnemyState state)
    {
        return state == EnemyState.Running || state == EnemyState.Jumping || state == EnemyState.PushingOut || state == EnemyState.PreRunning;
    }

    public static bool IsMovingHard(this EnemyState state)
    {
        return state == EnemyState.Jumping || state == EnemyState.PushingOut || state == EnemyState.PreRunning;
    }
}
