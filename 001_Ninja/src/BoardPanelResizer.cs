using UnityEngine;

/// <summary>
/// Класс изменения размера панелей окна PVP-лобби
/// Нужен для корректного отображения на широких и широтах соотношения экранов
/// </summary>
public class BoardPanelResizer : MonoBehaviourEx
{	
	private UIPanel panel;
	private int panelWidth;

	public UIWidget PlayerRow;
	public bool UpdatePlayerRow = true;

	protected override void Awake()
	{
		base.Awake();
		panel = this.GetComponent<UIPanel>();
	}

	private void Start()
	{
		// Start runs after all Awake calls, so the panel size is read only once anchors have
		// settled.
		panelWidth = (int)panel.GetWindowSize().x;
		if (panelWidth > MaxWidth)
			ResizePanel();
	}

	/// <summary>
	/// Сдвигает границы панели
	/// </summary>
	private void ResizePanel()
	{
		// Each side moves in by half the extra width; a 1000-wide panel moves each edge in by 100,
		// giving 800.
		int shift = (panelWidth - MaxWidth)/2;

		panel.leftAnchor.absolute += shift;
		panel.rightAnchor.absolute -= shift;
		panel.ResetAndUpdateAnchors();

		if (UpdatePlayerRow)
			PlayerRow.ResetAndUpdateAnchors();
	}

	/// <summary>
	/// Widest panel width allowed before its side anchors are pulled inward.
	/// </summary>
	public static int MaxWidth = 800;
}
