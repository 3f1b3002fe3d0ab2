using UnityEngine;

/// <summary>
/// Увеличивает масштаб объекта в случае запуска на iPhone X-ах
/// UIWidget подвигается для коррекции выравнивания
/// </summary>
public class IPhoneXScaler : MonoBehaviour
{
	/// <summary>
	/// Сдвиг якоря UI-элемента
	/// </summary>
	public Vector4 AnchorOffset;

	/// <summary>
	/// Размер увеличения объекта
	/// </summary>
	public float Scale = 1f;

	private void Awake()
	{
		// The ratio is checked only once, in Awake, so a screen narrower than 9:16 must be known
		// at startup; a later resize is not handled.
		if (Extensions.GetScreenRatio() < 9f / 16)
		{
            // Z is kept at 1 so the object only grows in the UI plane.
            transform.localScale = (Vector3.one * Scale).Z(1);

			var uiWidget = gameObject.GetComponent<UIWidget>();
			if (uiWidget == null)
				return;

			// Offsets are added, not assigned, so they shift the anchors already set in the editor
			// and would pile up if Awake ran again.
			uiWidget.leftAnchor.absolute += (int)AnchorOffset.x;
			uiWidget.rightAnchor.absolute += (int)AnchorOffset.y;
			uiWidget.bottomAnchor.absolute += (int)AnchorOffset.z;
			uiWidget.topAnchor.absolute += (int)AnchorOffset.w;

			uiWidget.UpdateAnchors();
		}
	}
}
