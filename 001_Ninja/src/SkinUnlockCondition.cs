/*
 * Contract for a skin unlock rule: one method checks whether a skin is unlocked, and one draws the
 * rule from a template under a root transform.
 */
using UnityEngine;

public abstract class SkinUnlockCondition
{
    public abstract bool IsUnlocked(SkinModel skinModel);

    public abstract void Draw(SkinModel skinModel, GameObject template, Transform root);
}
