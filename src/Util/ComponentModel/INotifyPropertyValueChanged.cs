/*
 * Property change notification with two events, one raised before a change and one after, each
 * with its own delegate and argument type.
 */
namespace EVLAZA.Util.ComponentModel
{
    public delegate void PropertyValueChangingEventHandler(object sender, PropertyValueChangingEventArgs e);

    public delegate void PropertyValueChangedEventHandler(object? sender, PropertyValueChangedEventArgs e);

    public interface INotifyPropertyValueChanged
    {
        event PropertyValueChangingEventHandler? PropertyChanging;

        event PropertyValueChangedEventHandler? PropertyChanged;
    }
}
