namespace Pridevio.Launcher.Features.Notifications;

/// <summary>
/// The look of a notification card; anything but Success and Warning shows as an error.
/// </summary>
public enum NotificationKind
{
    Success,
    Warning,
    Error
}

/// <summary>
/// One notification; without a Duration the card stays six seconds.
/// </summary>
public sealed record NotificationRequest(
    NotificationKind Kind,
    string Title,
    string Message,
    TimeSpan? Duration = null,
    bool PlaySound = false);

public interface INotificationService : IDisposable
{
    void Show(NotificationRequest request);
}
