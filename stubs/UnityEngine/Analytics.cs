// Part of the stand-in for Unity's engine: Unity Analytics (events are printed) and the social platforms namespace.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(",", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Analytics] " + customEventName + " {" + data + "}");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
    }
}
