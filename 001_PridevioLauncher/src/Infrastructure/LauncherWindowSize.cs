/*
 * Three window sizes, numbered Small 0, Medium 1 and Large 2.
 */
namespace Pridevio.Launcher.Infrastructure;

public enum LauncherWindowSize
{
    Small,
    Medium,
    Large
}
