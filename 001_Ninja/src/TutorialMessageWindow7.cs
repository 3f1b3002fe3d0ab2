/*
 * Replaces the base hide animation with a single AnimateAlpha call using 1 and 0.01, passing
 * OnHidden.
 */
using System;
using UnityEngine;

public class TutorialMessageWindow7 : TutorialMessageWindow
{
    protected override void HideAnimation()
    {
        this.AnimateAlpha(1f, 0.01f, this.OnHidden);
    }
}
