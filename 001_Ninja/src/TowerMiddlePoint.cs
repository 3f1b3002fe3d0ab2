using UnityEngine;
using pumpkin.tween;

/// <summary>
/// Shows, hides and places the tower's middle point to match the real tower.
/// </summary>
public class TowerMiddlePoint : MonoBehaviourEx
{
    public GameObject middlePointSprite;

    public void PositionMiddlePoint(Transform orgMiddle)
    {
        // Only y and z follow the tower's middle; x stays, and z stays the sprite's own.
        Vector3 pos = orgMiddle.position.Z(middlePointSprite.transform.position.z);
        middlePointSprite.transform.position = new Vector3(middlePointSprite.transform.position.x, pos.y, pos.z);
    }

    public void SetMiddlePointActive(bool active)
    {
        // Already in the wanted state, with no hide pending: returns without restarting a fade.
        if (middlePointSprite.activeSelf == active && !LeanTween.isTweening(middlePointSprite))
            return;

        ColorSkiner cSkiner = GetComponent<ColorSkiner>();

        if (active)
        {
            // Stops a hide's fade and its pending turn-off.
            LeanTween.cancel(middlePointSprite);
            middlePointSprite.SetActive(true);

            if (cSkiner != null)
            {
                for (int i = 0; i < cSkiner.sprites.Count; i++)
                {
                    tk2dBaseSprite spr = cSkiner.sprites[i];

                    // Only sprites under the middle point are touched; others keep their alpha.
                    if (spr.transform.IsChildOf(middlePointSprite.transform))
                        spr.SetAlpha(1f);
                }
            }
        }
        else
        {
            if (cSkiner != null)
            {
                for (int i = 0; i < cSkiner.sprites.Count; i++)
                {
                    tk2dBaseSprite spr = cSkiner.sprites[i];

                    if (spr.transform.IsChildOf(middlePointSprite.transform))
                        Tweeners.TweenSpriteAlpha(spr, 0f, 0.33f);
                }
            }

            // Turned off after the 0.33 s fade ends, so the fade can be seen.
            LeanTween.delayedCall(middlePointSprite, 0.33f, () => middlePointSprite.SetActive(false));
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Cancels the tweens on this object so none can run on a destroyed object.
        LeanTween.cancel(gameObject);
    }
}
