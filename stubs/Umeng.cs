// Stand-in for the Umeng analytics SDK (Umeng.Analytics): no analytics service here, so the start is logged.
namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            UnityEngine.Debug.Log("Umeng analytics started: " + appKey + " / " + channelId);
        }
    }
}
