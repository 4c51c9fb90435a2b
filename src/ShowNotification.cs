/// <summary>
/// While Suppress is set, NotificationDisplay drops the notifications it is asked to show.
/// </summary>
public static class ShowNotification {
	public static bool Suppress;
}
