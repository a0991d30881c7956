// Stand-in for the Maui.NullableDateTimePicker package (not served here): a date field that may be
// empty. The host (the device stand-in) sets NullableDateTime as a person would pick a date.
namespace Maui.NullableDateTimePicker;

public enum PickerMode
{
    Date,
    Time,
    DateTime
}

/// <summary>
/// This control draws nothing and opens no picker, unlike the package's control, which shows the
/// date in an entry with a calendar popup; here the value changes only when NullableDateTime is
/// set.
/// </summary>
public class NullableDateTimePicker : ContentView
{
    public static readonly BindableProperty NullableDateTimeProperty =
        BindableProperty.Create(nameof(NullableDateTime), typeof(DateTime?), typeof(NullableDateTimePicker), null, BindingMode.TwoWay);

    public static readonly BindableProperty MinDateProperty =
        BindableProperty.Create(nameof(MinDate), typeof(DateTime), typeof(NullableDateTimePicker), DateTime.MinValue);

    public static readonly BindableProperty MaxDateProperty =
        BindableProperty.Create(nameof(MaxDate), typeof(DateTime), typeof(NullableDateTimePicker), DateTime.MaxValue);

    public static readonly BindableProperty HeaderBackgroundColorProperty =
        BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(NullableDateTimePicker));

    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(NullableDateTimePicker));

    /// <summary>Raised after NullableDateTime has changed, and after its binding has passed the value on.</summary>
    public event EventHandler? NullableDateTimeChanged;

    public DateTime? NullableDateTime
    {
        get => (DateTime?)GetValue(NullableDateTimeProperty);
        set => SetValue(NullableDateTimeProperty, value);
    }

    public DateTime MinDate
    {
        get => (DateTime)GetValue(MinDateProperty);
        set => SetValue(MinDateProperty, value);
    }

    public DateTime MaxDate
    {
        get => (DateTime)GetValue(MaxDateProperty);
        set => SetValue(MaxDateProperty, value);
    }

    public Color? HeaderBackgroundColor
    {
        get => (Color?)GetValue(HeaderBackgroundColorProperty);
        set => SetValue(HeaderBackgroundColorProperty, value);
    }

    public Color? TextColor
    {
        get => (Color?)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    /// <summary>
    /// Format, HideIcon, FontSize, Mode and the three styles are only stored in this stub and
    /// nothing reads them, whereas the package uses them to format and style what it shows.
    /// </summary>
    public string Format { get; set; } = "d";

    public bool HideIcon { get; set; }

    public double FontSize { get; set; }

    public PickerMode Mode { get; set; }

    public Style? DayStyle { get; set; }

    public Style? SelectedDayStyle { get; set; }

    public Style? ToolButtonsStyle { get; set; }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(NullableDateTime))
        {
            NullableDateTimeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
