// Stand-in for OneSignal push: the init chain and the in-focus display setting.
public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        Notification
    }

    public static OSInFocusDisplayOption inFocusDisplayType;

    public static Builder StartInit(string appId) => new Builder();

    public class Builder
    {
        NotificationOpened opened;

        public Builder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public void EndInit() => UnityEngine.Debug.Log("OneSignal: push ready" + (opened != null ? ", opened notifications handled" : ""));
    }
}

namespace OneSignalPush.MiniJSON
{
    /// <summary>Only here so that the namespace the game imports exists.</summary>
    public static class Namespace
    {
    }
}
