using UnityEngine;

/// <summary>
/// Class ExitGameView.
/// </summary>
public class ExitGameView : ViewController
{
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		// Game time is paused while the window exists and resumed in OnDestroy, so the pair stays
		// balanced even if the window is destroyed without closing.
		GameTimeManager.Stop ();
	}

	public override void Show ()
	{
		base.Show ();
		BlurController.ShowBlur (true);
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	protected override void CloseSingle ()
	{
		base.CloseSingle ();
		BlurController.HideBlur (true);
	}

	public override void OnBackButton ()
	{
		OnNoClick ();	
	}

	/// <summary>
	/// Raises the yes click event.
	/// </summary>
	public void OnYesClick ()
	{
		// Close still runs after Quit on platforms where Quit does not exit immediately.
		Application.Quit ();
		Close ();
	}

	/// <summary>
	/// Raises the no click event.
	/// </summary>
	public void OnNoClick ()
	{
		Close ();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		GameTimeManager.Resume ();
	}
}
