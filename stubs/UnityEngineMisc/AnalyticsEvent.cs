// Stand-in for UnityEngine.Analytics (Unity Analytics): AnalyticsEvent, named by an alias in ADSManager.cs but never called.
namespace UnityEngine.Analytics {
    public static class AnalyticsEvent {
    }
}
