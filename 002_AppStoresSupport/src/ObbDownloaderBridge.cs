/*
 * Receives download status as single-string messages and rebroadcasts them as static C# events.
 * Numeric strings are parsed with TryParse, so malformed text becomes 0. Awake gives the object a
 * fixed name, and OnDestroy clears every event.
 */
using UnityEngine;
 
public class ObbDownloaderBridge : MonoBehaviour
{
	public static event System.Action<bool> OnInitGUI;
	public static event System.Action<string> OnStateChanged;
	public static event System.Action<bool> OnIndeterminateStatus;
	public static event System.Action<int> OnDownloadProgress;
	public static event System.Action OnDownloadComplete;
	public static event System.Action OnDownloadFailed;


	void Awake()
	{
		name = "ObbDownloader";
	}

	/// <summary>
	/// Only a state that parses to 1 raises true; "0", empty or non-numeric text raises false.
	/// </summary>
	public void InitGUI(string state)
	{
		int iState = 0;
		int.TryParse(state,out iState);
		Debug.Log("InitGUI: "+state);
		if (OnInitGUI != null)
			OnInitGUI(iState == 1);
	}

	public void StateChanged(string state)
	{
		Debug.Log("StateChanged: "+state);

		if (OnStateChanged != null)
			OnStateChanged(state);
	}

	public void IndeterminateStatus(string status)
	{
		int iStatus = 0;
		int.TryParse(status,out iStatus);
		Debug.Log( "IndeterminateStatus: "+status);
		if (OnIndeterminateStatus != null)
			OnIndeterminateStatus(iStatus==1);
	}

	/// <summary>
	/// Progress is forwarded as a parsed int; "57" gives 57, and text that does not parse gives 0.
	/// </summary>
	public void DownloadProgress(string progress)
	{
		int iProgress= 0;
		int.TryParse(progress,out iProgress);
		Debug.Log("DownloadProgress: "+progress);
		if (OnDownloadProgress != null)
			OnDownloadProgress(iProgress);
	}

	public void DownloadComplete(string s)
	{
		Debug.Log("DownloadComplete");
		if (OnDownloadComplete != null)
			OnDownloadComplete();
	}

	public void DownloadFailed(string s)
	{
		Debug.Log( "DownloadFailed");
		if (OnDownloadFailed != null)
			OnDownloadFailed();
	}

	/// <summary>
	/// Clearing the static events drops every subscriber, so listeners must subscribe again after a
	/// new bridge is created.
	/// </summary>
	void OnDestroy ()
	{
		OnInitGUI = null;
		OnStateChanged = null;
		OnIndeterminateStatus = null;
		OnDownloadProgress = null;
		OnDownloadComplete = null;
		OnDownloadFailed = null;
	}
}
