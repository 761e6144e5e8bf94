using System.Numerics;
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace Pridevio.Launcher.Services;

/// <summary>
/// The launcher's small animations, run on the composition thread.
/// </summary>
public static class Motion
{
    private static readonly SolidColorBrush ToggleOn = new(Windows.UI.Color.FromArgb(255, 242, 162, 70));
    private static readonly SolidColorBrush ToggleOff = new(Windows.UI.Color.FromArgb(255, 72, 72, 72));

    private static Visual VisualOf(UIElement element)
    {
        ElementCompositionPreview.SetIsTranslationEnabled(element, true);
        return ElementCompositionPreview.GetElementVisual(element);
    }

    /// <summary>
    /// Grows the element to hoverScale under the pointer and to pressScale while pressed.
    /// </summary>
    public static void AttachHover(UIElement element, float hoverScale, float pressScale)
    {
        element.ScaleTransition = new Vector3Transition { Duration = TimeSpan.FromMilliseconds(120) };
        void Scale(float value)
        {
            if (element is FrameworkElement frame)
                element.CenterPoint = new Vector3((float)frame.ActualWidth / 2, (float)frame.ActualHeight / 2, 0);
            element.Scale = new Vector3(value, value, 1);
        }
        element.PointerEntered += (_, _) => Scale(hoverScale);
        element.PointerExited += (_, _) => Scale(1);
        element.PointerCanceled += (_, _) => Scale(1);
        // Buttons mark presses as handled, so the handlers also listen to handled events.
        element.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler((_, _) => Scale(pressScale)), true);
        element.AddHandler(UIElement.PointerReleasedEvent, new PointerEventHandler((_, _) => Scale(hoverScale)), true);
    }

    /// <summary>
    /// Slides the element right by distance and back, forever, one way taking milliseconds.
    /// </summary>
    public static void PingPong(UIElement element, float distance, int milliseconds)
    {
        var visual = VisualOf(element);
        var animation = visual.Compositor.CreateScalarKeyFrameAnimation();
        animation.InsertKeyFrame(0, 0);
        animation.InsertKeyFrame(1, distance);
        animation.Duration = TimeSpan.FromMilliseconds(milliseconds);
        animation.Direction = AnimationDirection.Alternate;
        animation.IterationBehavior = AnimationIterationBehavior.Forever;
        visual.StartAnimation("Translation.X", animation);
    }

    public static void StopPingPong(UIElement element)
    {
        var visual = VisualOf(element);
        visual.StopAnimation("Translation.X");
        visual.Properties.InsertVector3("Translation", Vector3.Zero);
    }

    /// <summary>
    /// Shows a fill at the given fraction (0 to 1) of its width, growing from the left.
    /// </summary>
    public static void SetProgress(UIElement fill, double fraction, bool animated)
    {
        var visual = VisualOf(fill);
        var scale = (float)Math.Clamp(fraction, 0, 1);
        visual.CenterPoint = Vector3.Zero;
        if (!animated)
        {
            visual.StopAnimation("Scale.X");
            visual.Scale = new Vector3(scale, 1, 1);
            return;
        }
        var animation = visual.Compositor.CreateScalarKeyFrameAnimation();
        animation.InsertKeyFrame(1, scale);
        animation.Duration = TimeSpan.FromMilliseconds(200);
        visual.StartAnimation("Scale.X", animation);
    }

    /// <summary>
    /// Fades the element in while it rises by offset pixels, after delay milliseconds.
    /// </summary>
    public static void Enter(UIElement element, int milliseconds = 240, float offset = 12f, int delay = 0)
    {
        var visual = VisualOf(element);
        var compositor = visual.Compositor;
        var fade = compositor.CreateScalarKeyFrameAnimation();
        fade.InsertKeyFrame(0, 0);
        fade.InsertKeyFrame(1, 1);
        var rise = compositor.CreateVector3KeyFrameAnimation();
        rise.InsertKeyFrame(0, new Vector3(0, offset, 0));
        rise.InsertKeyFrame(1, Vector3.Zero);
        foreach (var animation in new KeyFrameAnimation[] { fade, rise })
        {
            animation.Duration = TimeSpan.FromMilliseconds(Math.Max(1, milliseconds));
            animation.DelayTime = TimeSpan.FromMilliseconds(delay);
            animation.DelayBehavior = AnimationDelayBehavior.SetInitialValueBeforeDelay;
        }
        visual.StartAnimation("Opacity", fade);
        visual.StartAnimation("Translation", rise);
    }

    /// <summary>
    /// Shows a settings switch on or off: the button takes the accent colour and its knob (the
    /// button's content) slides right when on.
    /// </summary>
    public static void SetToggle(Button button, bool on, bool animated)
    {
        button.Background = on ? ToggleOn : ToggleOff;
        if (button.Content is not UIElement knob)
            return;
        knob.TranslationTransition = animated ? new Vector3Transition { Duration = TimeSpan.FromMilliseconds(150) } : null;
        knob.Translation = new Vector3(on ? 16 : 0, 0, 0);
    }
}
