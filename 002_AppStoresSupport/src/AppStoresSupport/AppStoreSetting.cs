/*
 * A serializable store configuration holding a test-mode flag plus an app ID and key, which
 * default to empty.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace AppStoresSupport
{
	[Serializable]
	public class AppStoreSetting
	{
		public bool IsTestMode;
		public string AppID = string.Empty;
		public string AppKey = string.Empty;
	}
}
