using Microsoft.UI.Xaml;

namespace Pridevio.Launcher;

/// <summary>
/// The launcher's start: creates the main window and activates it.
/// </summary>
public partial class App : Application
{
    private Window? _window;

    public App()
    {
        InitializeComponent();
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        _window = new MainWindow();
        _window.Activate();
    }
}
