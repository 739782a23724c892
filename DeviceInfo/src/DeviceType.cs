/*
 * Turns a one-byte device type code into display text in three forms: a full name, a short name,
 * and a report label. Each method is a switch over the four distinct codes. The alias members
 * share those codes, so they get the same text, and any other byte value gives Unknown.
 */
namespace DeviceInfo
{
    public class DeviceType
    {
        /// <summary>
        /// Backed by byte, so a raw one-byte code can be cast straight to this type, even one that
        /// matches no member.
        /// </summary>
        public enum SimpleWizardDeviceType : byte
        {
            CyvetiaSwitch = 0xb5,
            CyvetiaSensor = 0xb6,
            CyvetiaMultiSensor = 0xb7,
            CyvetiaPe = 0xfd,
            /// <summary>
            /// These aliases reuse the four codes above and add no new values, so the switches
            /// below match them by value.
            /// </summary>
            SWITCH = CyvetiaSwitch,
            MotionSensor = CyvetiaSensor,
            SENSOR_595 = CyvetiaSensor,
            SmartSensor = CyvetiaMultiSensor,
            SENSOR_MULTI = CyvetiaMultiSensor,
            Sensor = CyvetiaPe,
            SENSOR_595_1P0_4P5_MTR = CyvetiaPe
        }

        public static string GetDeviceTypeName(SimpleWizardDeviceType type)
        {
            switch (type)
            {
                case SimpleWizardDeviceType.CyvetiaSwitch:
                    return "Zallanex/Lorsalix Switch";
                case SimpleWizardDeviceType.CyvetiaSensor:
                    return "Zallanex/Lorsalix Sensor";
                case SimpleWizardDeviceType.CyvetiaMultiSensor:
                    return "Zallanex/Lorsalix Multi-Sensor";
                case SimpleWizardDeviceType.CyvetiaPe:
                    return "Zallanex/Lorsalix PE";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Takes the same cases as the full name; for example, (SimpleWizardDeviceType)0x00 falls
        /// to default and returns Unknown.
        /// </summary>
        public static string GetDeviceTypeShortName(SimpleWizardDeviceType type)
        {
            switch (type)
            {
                case SimpleWizardDeviceType.CyvetiaSwitch:
                    return "Switch";
                case SimpleWizardDeviceType.CyvetiaSensor:
                    return "Sensor";
                case SimpleWizardDeviceType.CyvetiaMultiSensor:
                    return "Multi-Sensor";
                case SimpleWizardDeviceType.CyvetiaPe:
                    return "PE";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Differs from the short name only for the multi-sensor code, which becomes M-Sensor here.
        /// </summary>
        public static string GetDeviceTypeShortNameForReport(SimpleWizardDeviceType type)
        {
            switch (type)
            {
                case SimpleWizardDeviceType.CyvetiaSwitch:
                    return "Switch";
                case SimpleWizardDeviceType.CyvetiaSensor:
                    return "Sensor";
                case SimpleWizardDeviceType.CyvetiaMultiSensor:
                    return "M-Sensor";
                case SimpleWizardDeviceType.CyvetiaPe:
                    return "PE";
                default:
                    return "Unknown";
            }
        }
    }
}
