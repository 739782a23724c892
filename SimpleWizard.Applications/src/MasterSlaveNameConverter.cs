using System;
using System.Windows.Data;
using SimpleWizard.Applications.Common.Device;
using SimpleWizard.Applications.Logic;

namespace SimpleWizard.Applications
{
    /// <summary>
    /// Converts input boolean to String based on IsMaster
    /// </summary>
    public class MasterSlaveNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns an empty string for anything that is not a device tag, or for a device that
            // does not support slave mode, so the label stays blank.
            var deviceDisplayTag = value as IDeviceDisplayTag;
            if (deviceDisplayTag != null && SimpleDeviceManager.DeviceSupportSlaveStatic(deviceDisplayTag.Device))
            {
                return deviceDisplayTag.IsSlave ? "Slave" : "Master";
            }
            return String.Empty;
        }
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; UnsetValue tells the binding to leave the source unchanged.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
