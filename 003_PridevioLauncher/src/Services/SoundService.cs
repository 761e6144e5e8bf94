using Windows.Media.Core;
using Windows.Media.Playback;

namespace Pridevio.Launcher.Services;

/// <summary>
/// The launcher's sound effects.
/// </summary>
public enum SoundCue
{
    Startup,
    LoginSucceeded,
    Toggle,
    Typing,
    NotificationSuccess,
    NotificationAlert
}

public interface ISoundService : IDisposable
{
    /// <summary>
    /// When false, Play does nothing.
    /// </summary>
    bool Enabled { get; set; }

    void Play(SoundCue cue);
}

/// <summary>
/// Plays Assets/Sounds/{cue}.wav through the Windows media player; a cue whose file is missing stays
/// silent.
/// </summary>
public sealed class SoundService : ISoundService
{
    private readonly Dictionary<SoundCue, MediaPlayer?> _players = [];

    public bool Enabled { get; set; } = true;

    public void Play(SoundCue cue)
    {
        if (!Enabled)
        {
            return;
        }

        if (!_players.TryGetValue(cue, out var player))
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", "Sounds", cue + ".wav");
            player = _players[cue] = File.Exists(path)
                ? new MediaPlayer { Source = MediaSource.CreateFromUri(new Uri(path)) }
                : null;
        }

        if (player is null)
        {
            return;
        }

        // Restarting from the beginning lets a quick repeat of the same cue be heard.
        player.PlaybackSession.Position = TimeSpan.Zero;
        player.Play();
    }

    public void Dispose()
    {
        foreach (var player in _players.Values)
        {
            player?.Dispose();
        }

        _players.Clear();
    }
}
