/*
 * A component whose only state is a public SkinBonusSlotItem reference.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SkinBonusSlotContainer : MonoBehaviourEx
{
    public SkinBonusSlotItem SkinBonusSlot;
}
