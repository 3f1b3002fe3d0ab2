/*
 * Network-failure window that keeps its panel one depth above whichever tutorial blocker is used,
 * from Init until DeInit unsubscribes.
 */
using UnityEngine;

/// <summary>
/// Class FailNetworkView.
/// </summary>
public class FailNetworkView : ViewController
{
	[HideInInspector]
	public Ninja.Game gameController;
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		TutorialArrowWindow.OnBlockerUsed += MakeOnTopOfTutorials;
	}

	private void MakeOnTopOfTutorials(int depth)
	{
		// For example, a blocker at depth 40 puts this panel at 41.
		this.UIPanel.depth = depth + 1;
		this.UIPanel.Update ();
	} 

	protected override void DeInit (bool fromDestroy)
	{
		base.DeInit (fromDestroy);
		TutorialArrowWindow.OnBlockerUsed -= MakeOnTopOfTutorials;
	}
}
