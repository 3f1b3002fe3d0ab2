/// <summary>
/// Passes screenshot info and an event name to the "SharingWindow" view in group "Game". Both
/// fields are protected so subclasses can use them.
/// </summary>
public class SharingStarter : IWindowStarter
{
	protected ScreenshotInfo screenshotInfo;
	protected string eventName;

	public SharingStarter(ScreenshotInfo screenshotInfo, string eventName)
	{
		this.screenshotInfo = screenshotInfo;
		this.eventName = eventName;
	}

	public string GetGroup()
	{
		return "Game";
	}

	public string GetName()
	{
		return "SharingWindow";
	}

	public void SetupModels(ViewController viewController)
	{
		(viewController as SharingView).screenshotInfo = screenshotInfo;
		(viewController as SharingView).eventName = eventName;
	}
}
