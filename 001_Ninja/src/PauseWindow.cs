/*
 * Pause window: PauseStarter opens PauseView and chooses whether game time stops. Show blurs the
 * screen and stops time when UsePause is set, and Close reverses both. In a classic game, Init
 * logs the wave and enemy count, and Close logs how many seconds the pause lasted. The sound and
 * music buttons toggle the options and refresh their labels.
 */
using System;

using UnityEngine;

public class PauseStarter : IWindowStarter
{
	private bool usePause;
	
	public PauseStarter(bool usePause = true)
	{
		this.usePause = usePause;
	}

	#region IWindowStarter implementation

	public string GetGroup ()
	{
		return "Game";
	}

	public string GetName ()
	{
		return "PauseWindow";
	}

	public void SetupModels(ViewController viewController)
	{
		(viewController as PauseView).UsePause = usePause;
	}
	
	#endregion
}

public class PauseView : ViewController
{
	public UILabel soundOn;
	public UILabel soundOff;
	
	public UILabel musicOn;
	public UILabel musicOff;
	
	private OptionsData optionsData;
	
	public bool UsePause;
	
	/// <summary>
	/// Set only in a classic game, so the logged duration counts from Init.
	/// </summary>
	DateTime startTime;
	
	public static void Pause()
	{
		InstancesManager.WindowsManager.CreateWindow(new PauseStarter(true), null).View.Show();
	}
	
	public override void Init ()
	{
		// Set before base.Init so the base class sees it.
		restoreHierarchyState = false;
		base.Init ();
		
		optionsData = OptionsData.Instance;
		
		Ninja.Game game = ControllersContainer.Instance.Game;
		if (game.IsClassicGame)
		{
			DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
			
			parameters.AddParam("Wave",game.WavesController.CurrentWave);
			parameters.AddParam("Enemies",game.enemyGenerator.Enemies.Count);
			
			DevToDev.Analytics.CustomEvent("Battle_Pause",parameters);
			
			startTime = DateTime.Now;
		}
	}
	
	public override void Show ()
	{
		base.Show ();
		
		BlurController.ShowBlur(true);
		
		if (UsePause)
		{
			GameTimeManager.Stop();
		}
		
		UpdateButtonsState();
	}
	
	public override void Close ()
	{
		base.Close ();
		
		BlurController.HideBlur(true);
		
		if (UsePause)
		{
			GameTimeManager.Resume();
		}
		Ninja.Game game = ControllersContainer.Instance.Game;
		if (game.IsClassicGame)
		{
			DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
			
			parameters.AddParam("Duration",(int)(DateTime.Now-startTime).TotalSeconds);
			
			DevToDev.Analytics.CustomEvent("Battle_Pause",parameters);
		}
	}
	
	private void UpdateButtonsState()
	{
		soundOn.gameObject.SetActive(optionsData.SoundEnabled);
		soundOff.gameObject.SetActive(!optionsData.SoundEnabled);
		
		musicOn.gameObject.SetActive(optionsData.MusicEnabled);
		musicOff.gameObject.SetActive(!optionsData.MusicEnabled);
	}
	
	#region Handlers
	public void OnSoundButtonPressed()
	{
		optionsData.SoundEnabled = !optionsData.SoundEnabled;
		
		if (!optionsData.SoundEnabled)
		{
			DevToDev.Analytics.CustomEvent("SoundDisabled");
		}
		
		UpdateButtonsState();
	}
	
	public void OnMusicButtonPressed()
	{
		optionsData.MusicEnabled = !optionsData.MusicEnabled;
		
		if (!optionsData.MusicEnabled)
		{
			DevToDev.Analytics.CustomEvent("MusicDisabled");
		}
		
		UpdateButtonsState();
	}
	#endregion
}
