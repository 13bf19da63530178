using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace XboxDownload.Converters;

/// <summary>Checked when the enum value's name equals the parameter; checking selects that value.</summary>
public class EnumToBoolConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value?.ToString() == parameter?.ToString();

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true && parameter is not null ? Enum.Parse(targetType, parameter.ToString()!) : BindingOperations.DoNothing;
}
