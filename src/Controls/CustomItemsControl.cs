/*
 * Items control that wraps each item in a plain ContentControl container instead of the default
 * presenter.
 */
using System.Windows;
using System.Windows.Controls;

namespace Pridevo.HttpTransfer.Gui.Controls;

public sealed class CustomItemsControl : ItemsControl
{
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new ContentControl();
    }
}
