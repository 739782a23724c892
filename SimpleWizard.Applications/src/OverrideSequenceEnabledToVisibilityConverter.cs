/*
 * Two one-way WPF converters collapse an element for one input value and show it otherwise: an
 * override sequence of 255, or an LED mode of Off; ConvertBack returns UnsetValue, so no value
 * flows back.
 */
using System;
using System.Windows.Data;
using System.Windows;
using Lorsalix.App.UI.WPF.Common;

namespace SimpleWizard.Applications
{
    public class OverrideSequenceEnabledToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter
            , System.Globalization.CultureInfo culture)
        {            
            // A null or non-int value becomes 0, so it shows the element.
            int overrideSequence = (value as int?) ?? 0;

            return overrideSequence == 255 ? Visibility.Collapsed : Visibility.Visible;          
        }

        public object ConvertBack(object value, Type targetType, object parameter
            , System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public class LedModeToLedColorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter
            , System.Globalization.CultureInfo culture)
        {
            // A direct unboxing cast, so a null or differently typed value throws instead of
            // falling back.
            var ledMode = (Lorsalix.App.Common.LEDModeType) value;
            return ledMode == Lorsalix.App.Common.LEDModeType.Off ? Visibility.Collapsed : Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter
            , System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
