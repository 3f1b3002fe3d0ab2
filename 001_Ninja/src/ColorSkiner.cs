/*
 * Applies one color to a set of tk2d sprites and Spine skeletons, either at once or by tweening
 * between two colors.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorSkiner : MonoBehaviourEx
{
    public List<tk2dBaseSprite> sprites;
    public List<Spine.Unity.SkeletonAnimation> skeletons;

	public void SetColor(Color oldColor, Color newColor)
    {
        // LeanTween calls ProcessColor every frame with the interpolated color over 0.5 seconds.
        // Equal colors skip the tween and are applied directly.
        if (oldColor != newColor)
            LeanTween.value(gameObject, ProcessColor, oldColor, newColor, 0.5f);
        else
            ProcessColor(newColor);
    }

    protected void ProcessColor(Color color)
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].color = color;
        }

        for (int i = 0; i < skeletons.Count; i++)
        {
            skeletons[i].Skeleton.A = color.a;
            skeletons[i].Skeleton.R = color.r;
            skeletons[i].Skeleton.G = color.g;
            skeletons[i].Skeleton.B = color.b;
        }
    }
}
