/*
 * Declares an empty MonoBehaviourEx component with no members of its own.
 */
using UnityEngine;

public class GameCheats : MonoBehaviourEx
{
}
