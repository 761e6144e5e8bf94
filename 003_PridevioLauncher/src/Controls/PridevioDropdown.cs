using Microsoft.UI.Xaml.Controls;

namespace Pridevio.Launcher.Controls;

/// <summary>
/// The launcher's drop-down (channels, language): a ComboBox that can refresh its items' text in
/// place.
/// </summary>
public sealed class PridevioDropdown : ComboBox
{
    public bool IsOpen => IsDropDownOpen;

    public void Close() => IsDropDownOpen = false;

    /// <summary>
    /// Rebinds the same set of items so their labels are read again, keeping the selection.
    /// </summary>
    public void RefreshItems(System.Collections.IEnumerable items, object? selected)
    {
        ItemsSource = null;
        ItemsSource = items;
        SelectedItem = selected;
    }
}
