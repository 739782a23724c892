/*
 * Sensor detection modes numbered one to five; zero is unnamed.
 */
namespace SimpleWizard.Applications.Common
{
    public enum SensorConfiguration { PresenceDetectionOnly = 0x1, PresenceDetectionWithPE = 0x2, AbsenceDetectionOnly = 0x3, AbsenceDetectionWithPE = 0x4, PEOnly = 0x5 }
}
