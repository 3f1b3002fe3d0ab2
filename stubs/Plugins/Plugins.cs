// Stand-ins for the small plug-ins: DevToDev analytics (keeps what it is sent, sends nothing), AdvancedInspector's
// attributes, SuperBlur, DigitalRuby's lightning bolt, GooglePlayGames' ResponseStatus, and namespaces imported unused.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DevToDev
{
    public class CustomEventParams
    {
        public readonly Dictionary<string, object> Params = new Dictionary<string, object>();

        public void AddParam(string key, string value) { Params[key] = value; }
        public void AddParam(string key, int value) { Params[key] = value; }
        public void AddParam(string key, long value) { Params[key] = value; }
        public void AddParam(string key, float value) { Params[key] = value; }
        public void AddParam(string key, double value) { Params[key] = value; }
    }

    /// <summary>Analytics service stand-in: every event it is sent is kept in Sent, in order; nothing leaves the program.</summary>
    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, CustomEventParams>> Sent = new List<KeyValuePair<string, CustomEventParams>>();

        static Analytics() { EngineHost.OnReset += Sent.Clear; }

        public static void CustomEvent(string eventName) { CustomEvent(eventName, null); }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            Sent.Add(new KeyValuePair<string, CustomEventParams>(eventName, eventParams));
        }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            var p = new CustomEventParams();
            p.AddParam("purchaseId", purchaseId);
            p.AddParam("purchaseType", purchaseType);
            p.AddParam("purchaseAmount", purchaseAmount);
            p.AddParam("purchasePrice", purchasePrice);
            p.AddParam("purchaseCurrency", purchaseCurrency);
            CustomEvent("InAppPurchase", p);
        }
    }
}

namespace AdvancedInspector
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AdvancedInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public class InspectAttribute : Attribute { }
}

namespace SuperBlur
{
    /// <summary>A screen blur; no rendering here, it keeps its strength (0..1).</summary>
    public class SuperBlurFast : MonoBehaviour
    {
        public float interpolation = 1f;
    }
}

namespace DigitalRuby.LightningBolt
{
    /// <summary>A lightning bolt drawn between two points; no rendering here, it keeps the points.</summary>
    public class LightningBoltScript : MonoBehaviour
    {
        public Vector3 StartPosition;
        public Vector3 EndPosition;
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
        Success = 1, SuccessWithStale = 2, LicenseCheckFailed = -1, InternalError = -2, NotAuthorized = -3,
        VersionUpdateRequired = -4, Timeout = -5
    }
}

// Namespaces the scripts import without using anything from them; a type keeps each namespace in the assembly.
namespace DG.Tweening { internal static class Unused { } }
namespace Prime31 { internal static class Unused { } }
namespace ModestTree.Zenject { internal static class Unused { } }
namespace pumpkin.tween { internal static class Unused { } }
namespace com.FENVETEC.MobileThird { internal static class Unused { } }
