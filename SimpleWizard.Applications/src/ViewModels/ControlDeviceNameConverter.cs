/*
 * Turns a bound device object into a one-line label for WPF display. The label is the two-digit
 * address, two spaces and the device type name, plus a " (with …)" suffix when the device supports
 * a slave and its slave type has a name. Any value that is not a device gives an empty string.
 * ConvertBack returns UnsetValue, so the binding works in one direction only.
 */
using System;
using System.Windows.Data;
using Lorsalix.App.IO.Common;
using DeviceInfo;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Common.Device;
using SimpleWizard.Applications.Logic;

namespace SimpleWizard.Applications.ViewModels
{
    public class ControlDeviceNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var device = value as ICyvetiaDevice;
            if (device != null)
            {
                // Unsupported devices skip the type-name lookup, whose enum cast assumes a known
                // device type.
                var type = device is UnsupportedDevice
                           ? "Unsupported Device"
                           : DeviceType.GetDeviceTypeName((DeviceType.SimpleWizardDeviceType)device.DeviceType);

                // The address is zero-padded to two digits; for example, address 5 of a type named
                // "Foo" gives "05  Foo".
                var str = string.Format("{0:D2}  {1}", device.Address, type);

                if (SimpleDeviceManager.DeviceSupportSlaveStatic(device))
                {
                    var typeStr = BaseDeviceDisplayTag.GetSlaveType(device.SlaveType);
                    // A slave type with no display name adds no suffix, so the label stays as
                    // address and type only.
                    if (typeStr != null)
                    {
                        str = str + " (with " + typeStr + ")";
                    }
                }
                return str;
            }
            
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
