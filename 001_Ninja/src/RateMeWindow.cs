/*
 * Rate prompt: RateMeView plays a sound on open and reports rate or reject to RateMeController,
 * then closes. The back button counts as a reject.
 */
using UnityEngine;

public class RateMeStarter : IWindowStarter
{
	public RateMeStarter()
	{
	}

	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Game";
	}

	public string GetName ()
	{
		return "RateMeWindow";
	}

	public void SetupModels(ViewController viewController)
	{
	}
	
	#endregion
}
public class RateMeView : ViewController {
	
	protected SoundObject.SoundObjectReference magicCatSound = SoundObject.SoundObjectReference.Empty;
	
	#region implemented abstract members of ViewController
	
	public override void Init ()
	{
		base.Init ();
		magicCatSound = InstancesManager.AudioManager.PlaySoundInGroup("Sounds","magic_cat");
	}
	
	public override void OnBackButton ()
	{
		OnRejectClick();
	}
	#endregion
	#region Behaviour
	
	public void OnRateClick()
	{
		RateMeController.Instance.Rate();
		Close();
	}
	
	public void OnRejectClick()
	{
		RateMeController.Instance.Reject();
		Close();
	}
	
	
	/// <summary>
	/// Stops the sound only if it is still playing.
	/// </summary>
	public override void Close ()
	{
		base.Close();
		if (magicCatSound.IsAlive)
		{
			magicCatSound.Reference.Stop();
		}
	}
	#endregion
}
