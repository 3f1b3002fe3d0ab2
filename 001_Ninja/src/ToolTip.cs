/*
 * Shows a title and message just above a target object, fading the border in. Hide fades the
 * border out and deactivates the tooltip only after the fade completes. Both cancel any running
 * border tween first, so a quick show then hide cannot overlap.
 */
using UnityEngine;


public class ToolTip : MonoBehaviourEx
{
    public UISprite border;
    public UILabel label;
    public UILabel message;

    public float timeEffect = 0.2f;

    public virtual void Show(GameObject go, string titleText, string messageText)
    {
        gameObject.SetActive(true);
        transform.localPosition = GetPos(go);
        label.text = titleText;
        message.text = messageText;

        LeanTween.cancel(border.gameObject);

        Tweeners.TweenUIWidgetAlpha(border, 0.0f, 1.0f, timeEffect);
    }

    protected Vector3 GetPos(GameObject go)
    {
        // Converts the target's world position into the tooltip parent's local space and raises it
        // by the border's height.
        var localPos = (Vector2)gameObject.transform.parent.InverseTransformPoint(go.transform.position);
        var x = localPos.x;
        var y = localPos.y + border.localSize.y;

        return new Vector3(x, y);
    }

    public virtual void Hide()
    {
        LeanTween.cancel(border.gameObject);
        Tweeners.TweenUIWidgetAlpha(border, 0.0f, timeEffect).setOnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
