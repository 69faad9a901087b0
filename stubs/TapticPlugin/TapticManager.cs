// Stand-in for the TapticPlugin haptics device: nothing vibrates; the last feedback asked for and a count are kept for the host and tests.
namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Medium, Heavy }
    public enum NotificationFeedback { Success, Warning, Error }

    public static class TapticManager
    {
        public static ImpactFeedback? LastImpact { get; private set; }
        public static NotificationFeedback? LastNotification { get; private set; }
        public static int Count { get; private set; }

        public static void Impact(ImpactFeedback feedback) { LastImpact = feedback; Count++; }
        public static void Notification(NotificationFeedback feedback) { LastNotification = feedback; Count++; }
        public static void Reset() { LastImpact = null; LastNotification = null; Count = 0; }
    }
}
