/*
 * Sends extended-query text and edit rules to a manager chosen by device type from a static table,
 * and gives generic fallbacks for types without one. Only device type 1 has a manager, an
 * EmergencyExtendedQueryManager created once and shared by every caller.
 */
using System.Collections.Generic;

namespace Lorsalix.App.DALI.Common.ExtendedQuery
{
    public class ExtendedQueryHelper
    {
        /// <summary>
        /// The table is filled when the type is first used and is never changed by the code shown.
        /// </summary>
        readonly static IDictionary<byte, IExtendedQueryManager> QueryManagers = new Dictionary<byte, IExtendedQueryManager>()
        {
            { 1, new EmergencyExtendedQueryManager() },
        };

        public static bool IsExtendedQuerySupported(byte deviceType)
        {
            return QueryManagers.ContainsKey(deviceType);
        }

        public static IExtendedQueryManager GetQueryManager(byte deviceType)
        {
            if (QueryManagers.ContainsKey(deviceType))
            {
                return QueryManagers[deviceType];
            }

            return null;
        }

        /// <summary>
        /// The parameter defaults to 0xFF when the caller has none; for an unsupported type command
        /// 12 gives "Command 12".
        /// </summary>
        public static string GetCommandText(byte deviceType, byte command, byte param = 0xFF)
        {
            if (IsExtendedQuerySupported(deviceType))
            {
                return QueryManagers[deviceType].GetCommandText(command, param);
            }

            return string.Format("Command {0}", command);
        }

        public static string GetValueText(byte deviceType, byte command, byte value)
        {
            if (IsExtendedQuerySupported(deviceType))
            {
                return QueryManagers[deviceType].GetValueText(command, value);
            }

            // Unsupported types show the raw byte in decimal, for example 200 gives "200".
            return $"{value}";
        }

        public static bool IsEditable(byte deviceType, byte command)
        {
            if (IsExtendedQuerySupported(deviceType))
            {
                return QueryManagers[deviceType].IsEditable(command);
            }

            // Unsupported device types are neither editable nor clearable.
            return false;
        }

        public static bool IsClearable(byte deviceType, byte command)
        {
            if (IsExtendedQuerySupported(deviceType))
            {
                return QueryManagers[deviceType].IsClearable(command);
            }

            return false;
        }
    }
}
