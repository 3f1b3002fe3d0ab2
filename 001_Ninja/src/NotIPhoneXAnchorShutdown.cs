/*
 * On Awake, clears the targets of all four anchors of this GameObject's UIWidget, unless the
 * screen ratio is below 0.5625 or no UIWidget is present.
 */
using UnityEngine;

public class NotIPhoneXAnchorShutdown : MonoBehaviour
{
	void Awake ()
	{
		if(Extensions.GetScreenRatio() < 0.5625f)
		{
			// We have iPhoneX NotchHack. Doing nothing
			return;
		}

		UIWidget widget = gameObject.GetComponent<UIWidget>();
		if(widget == null){
			return;
		}

		UIRect.AnchorPoint left = widget.leftAnchor;
		UIRect.AnchorPoint right = widget.rightAnchor;
		UIRect.AnchorPoint bottom = widget.bottomAnchor;
		UIRect.AnchorPoint top = widget.topAnchor;
		top.target = null;
		left.target = right.target = bottom.target = null;
	}
}
