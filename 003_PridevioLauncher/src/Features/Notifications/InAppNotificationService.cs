/*
 * Shows short-lived notification cards in a host StackPanel, newest at the top, with at most three
 * visible and identical requests ignored while a copy is still shown. Show builds a card, slides
 * it in, may play a sound and starts an unawaited timer. When the timer ends, the card fades out
 * and is removed. A progress bar along the bottom shrinks over the same duration. All pending
 * timers share one cancellation source, which Dispose cancels before clearing the host.
 */
using Pridevio.Launcher.Services;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.UI;

namespace Pridevio.Launcher.Features.Notifications;

/// <summary>
/// Renders notifications over the launcher window instead of creating a second
/// native window.
/// </summary>
public sealed class InAppNotificationService : INotificationService, IDisposable
{
    /// <summary>
    /// Panel that holds the cards; index 0 is the newest.
    /// </summary>
    private readonly StackPanel _host;
    private readonly ISoundService _sounds;
    /// <summary>
    /// Cancels every pending RemoveAfterAsync when the service is disposed.
    /// </summary>
    private readonly CancellationTokenSource _lifetime;
    private bool _disposed;

    public InAppNotificationService(StackPanel host, ISoundService sounds)
    {
        _host = host;
        _sounds = sounds;
        _lifetime = new CancellationTokenSource();
    }

    public void Show(NotificationRequest request)
    {
        if (_disposed)
        {
            return;
        }

        // Each card stores this key in Tag, so a request with the key Warning|Update|Ready that
        // arrives again while that card is shown is dropped.
        var key = $"{request.Kind}|{request.Title}|{request.Message}";
        if (_host.Children.OfType<Border>().Any(existing => existing.Tag as string == key))
        {
            return;
        }

        // New cards go in at index 0, so the last child is the oldest. With three cards shown,
        // index 2 is removed and the new card brings the count back to three.
        while (_host.Children.Count >= 3)
        {
            _host.Children.RemoveAt(_host.Children.Count - 1);
        }

        // The removal timer and the progress bar both use this duration, so the bar empties as the
        // card leaves.
        var duration = request.Duration ?? TimeSpan.FromSeconds(6);
        var card = CreateCard(request, duration);
        card.Tag = key;
        _host.Children.Insert(0, card);

        AnimateEntrance(card);
        if (request.PlaySound)
        {
            // Only Success gets the success cue; every other kind shares the alert cue.
            _sounds.Play(request.Kind == NotificationKind.Success
                ? SoundCue.NotificationSuccess
                : SoundCue.NotificationAlert);
        }

        // Not awaited; the task swallows its own cancellation and stops when Dispose cancels the
        // lifetime token.
        _ = RemoveAfterAsync(card, duration, _lifetime.Token);
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        // Cancelling first lets pending removal tasks end quietly before the source is disposed
        // and the cards are cleared.
        _lifetime.Cancel();
        _lifetime.Dispose();
        _host.Children.Clear();
    }

    private static Border CreateCard(NotificationRequest request, TimeSpan duration)
    {
        // Success and Warning have their own accent and icon; every other kind uses the red error
        // style. The accent strings must match the cases in ParseColor, which maps any unknown
        // string to the same red.
        var (accent, icon) = request.Kind switch
        {
            NotificationKind.Success => ("#4FA565", "notification-success-figma.svg"),
            NotificationKind.Warning => ("#F2A246", "notification-warning-figma.svg"),
            _ => ("#C73434", "notification-error-figma.svg"),
        };

        var content = new Grid { MinHeight = 71 };
        content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        // The 4-pixel bottom row holds the separator and the accent progress bar, which is drawn
        // over it because it is added later.
        content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });

        var body = new Grid { Margin = new Thickness(18, 13, 18, 12) };
        // Columns are the 15-pixel icon, a 10-pixel gap, and the text, which takes the remaining
        // width.
        body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15) });
        body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
        body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var iconView = new Image
        {
            Width = 15,
            Height = 15,
            VerticalAlignment = VerticalAlignment.Top,
            Source = new SvgImageSource(new Uri($"ms-appx:///Assets/Icons/{icon}")),
        };
        Grid.SetColumn(iconView, 0);
        Grid.SetRow(iconView, 0);
        body.Children.Add(iconView);

        var title = new TextBlock
        {
            Text = request.Title,
            Foreground = new SolidColorBrush(Color.FromArgb(255, 235, 235, 235)),
            FontFamily = new FontFamily("ms-appx:///Assets/Brand/bold.ttf#SF Pro Display"),
            FontSize = 14,
            TextTrimming = TextTrimming.CharacterEllipsis,
            VerticalAlignment = VerticalAlignment.Top,
        };
        Grid.SetColumn(title, 2);
        Grid.SetRow(title, 0);
        body.Children.Add(title);

        var message = new TextBlock
        {
            Text = request.Message,
            Foreground = new SolidColorBrush(Color.FromArgb(255, 204, 204, 204)),
            FontFamily = new FontFamily("ms-appx:///Assets/Brand/medium.ttf#SF Pro Display"),
            FontSize = 13,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 3,
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(0, 4, 0, 0),
            VerticalAlignment = VerticalAlignment.Top,
        };
        Grid.SetColumn(message, 2);
        Grid.SetRow(message, 1);
        body.Children.Add(message);

        content.Children.Add(body);

        var separator = new Border
        {
            Background = new SolidColorBrush(Color.FromArgb(255, 72, 72, 72)),
        };
        Grid.SetRow(separator, 1);
        content.Children.Add(separator);

        var progress = new Border
        {
            Background = new SolidColorBrush(ParseColor(accent)),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            RenderTransformOrigin = new Windows.Foundation.Point(0, .5),
            RenderTransform = new ScaleTransform { ScaleX = 1, ScaleY = 1 },
        };
        Grid.SetRow(progress, 1);
        content.Children.Add(progress);

        var card = new Border
        {
            Width = 350,
            MinHeight = 73,
            Background = new SolidColorBrush(Color.FromArgb(232, 30, 30, 30)),
            CornerRadius = new CornerRadius(5),
            BorderBrush = new SolidColorBrush(Color.FromArgb(180, 72, 72, 72)),
            BorderThickness = new Thickness(1),
            Child = content,
            Margin = new Thickness(0, 0, 0, 12),
        };

        // The bar starts shrinking while the card is built, just before Show inserts it, so it
        // runs alongside the removal timer.
        StartProgressAnimation(progress, duration);
        return card;
    }

    private async Task RemoveAfterAsync(Border card, TimeSpan duration, CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(duration, cancellationToken);
            // The card may already be gone, either evicted by the three-card cap or cleared by
            // Dispose.
            if (_disposed || !_host.Children.Contains(card))
            {
                return;
            }

            AnimateExit(card);
            // Matches the 150 ms exit animation, so the card is removed only after it has faded.
            await Task.Delay(150, cancellationToken);
            _host.Children.Remove(card);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private static void AnimateEntrance(UIElement element)
    {
        var visual = ElementCompositionPreview.GetElementVisual(element);
        var compositor = visual.Compositor;
        visual.Opacity = 1.0f;
        // The card starts 26 pixels to the right and moves to its layout position over 220 ms. The
        // bezier, with both control points at y=1, makes the motion fast at first and slow at the
        // end.
        visual.Offset = new System.Numerics.Vector3(26.0f, 0.0f, 0.0f);
        var animation = compositor.CreateVector3KeyFrameAnimation();
        animation.InsertKeyFrame(0.0f, new System.Numerics.Vector3(26.0f, 0.0f, 0.0f));
        animation.InsertKeyFrame(
            1.0f,
            System.Numerics.Vector3.Zero,
            compositor.CreateCubicBezierEasingFunction(
                new System.Numerics.Vector2(0.16f, 1.0f),
                new System.Numerics.Vector2(0.30f, 1.0f)
            )
        );
        animation.Duration = TimeSpan.FromMilliseconds(220);
        visual.StartAnimation("Offset", animation);
    }

    private static void AnimateExit(UIElement element)
    {
        var visual = ElementCompositionPreview.GetElementVisual(element);
        var compositor = visual.Compositor;
        // Fades to transparent and slides 16 pixels right at the same time, both over 150 ms.
        var fade = compositor.CreateScalarKeyFrameAnimation();
        fade.InsertKeyFrame(0.0f, 1.0f);
        fade.InsertKeyFrame(1.0f, 0.0f);
        fade.Duration = TimeSpan.FromMilliseconds(150);

        var offset = compositor.CreateVector3KeyFrameAnimation();
        offset.InsertKeyFrame(0.0f, System.Numerics.Vector3.Zero);
        offset.InsertKeyFrame(
            1.0f,
            new System.Numerics.Vector3(16.0f, 0.0f, 0.0f),
            compositor.CreateLinearEasingFunction()
        );
        offset.Duration = TimeSpan.FromMilliseconds(150);

        visual.StartAnimation("Opacity", fade);
        visual.StartAnimation("Offset", offset);
    }

    private static void StartProgressAnimation(UIElement element, TimeSpan duration)
    {
        var visual = ElementCompositionPreview.GetElementVisual(element);
        // A zero center point anchors the scale at the left edge, so as the X scale goes from 1 to
        // 0 the bar shrinks toward the left and keeps its height.
        visual.CenterPoint = System.Numerics.Vector3.Zero;
        var animation = visual.Compositor.CreateVector3KeyFrameAnimation();
        animation.InsertKeyFrame(0.0f, new System.Numerics.Vector3(1.0f, 1.0f, 1.0f));
        animation.InsertKeyFrame(
            1.0f,
            new System.Numerics.Vector3(0.0f, 1.0f, 1.0f),
            visual.Compositor.CreateLinearEasingFunction()
        );
        animation.Duration = duration;
        visual.StartAnimation("Scale", animation);
    }

    /// <summary>
    /// Returns the exact RGB of the two known accents; any other string gives the error red.
    /// </summary>
    private static Color ParseColor(string value) => value switch
    {
        "#4FA565" => Color.FromArgb(255, 79, 165, 101),
        "#F2A246" => Color.FromArgb(255, 242, 162, 70),
        _ => Color.FromArgb(255, 199, 52, 52),
    };
}
