/*
 * Decides whether to record a copy: never while paused, and not when a named source app is
 * excluded.
 */
namespace OtterClip.Core.Capture
{
    public static class CaptureGate
    {
        public static bool ShouldCapture(string? sourceApp, bool paused, ISet<string> excluded)
        {
            if (paused) return false;
            if (sourceApp is not null && excluded.Contains(sourceApp)) return false;
            return true;
        }
    }
}
