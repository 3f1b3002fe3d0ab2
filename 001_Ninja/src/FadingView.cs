/// <summary>
/// Class FadingView.
/// </summary>
public class FadingView : ViewController
{
	private static ViewController currentWindow = null;

	public static ViewController CurrentWindow {
		get {
			return currentWindow;
		}
	}

	/// <summary>
	/// Returns the open fade window if there is one; otherwise it creates and shows one, so
	/// overlapping calls share a single fade.
	/// </summary>
	public static ViewController Fade()
	{
		if (CurrentWindow != null) {
			return CurrentWindow;
		}
		currentWindow = InstancesManager.WindowsManager.CreateWindow (new FadingStarter (), null).View;
		currentWindow.Show ();
		return CurrentWindow;
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		LeanTween.delayedCall (1.0f, () => {
			Close ();
		});
	}

	protected override void ShowAnimation ()
	{
		AnimateAlpha (0, 1, () => {
			OnShown ();
		});
	}

	protected override void HideAnimation ()
	{
		AnimateAlpha (1, 0, () => {
			OnHidden ();
		});
	}

	protected override void OnHidden ()
	{
		base.OnHidden ();
		// Clearing the static reference after the fade-out lets the next Fade call create a new
		// window.
		currentWindow = null;
	}
}
