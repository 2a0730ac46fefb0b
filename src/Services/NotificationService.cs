namespace CydeTra.Services
{
    /// <summary>
    /// Whether the program may show its notifications; the Settings page switches it.
    /// </summary>
    public static class NotificationService
    {
        public static bool IsEnabled { get; private set; } = true;

        public static void EnableNotification(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
