/*
 * Three possible results of trying to restore a stored session.
 */
namespace Pridevio.Launcher.Features.Authentication;

public enum RestoreOutcome
{
    NoStoredSession,
    Restored,
    InvalidSession
}
