/*
 * Holds the shell speed value read from Settings.NinjaSettings.
 */
using Newtonsoft.Json;

public class NinjaSettingsModel : DataNode
{
	public static string Path = "Settings.NinjaSettings";

	[JsonProperty]
	public float ShellSpeed;
}
