/*
 * Reads and changes the Windows Remote Desktop settings stored under HKEY_LOCAL_MACHINE, and
 * reports related facts about the machine and user. Readability is checked with a code-access
 * demand, and writability by trying to open the key writable. The Is... methods read the
 * fDenyTSConnections and UserAuthentication values and turn them into booleans, while the Enable
 * and Disable methods write those same values. Other helpers open the system Remote settings
 * dialog, look up an IPv4 address of this host and give the current Windows account name.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Security.Principal;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Helper;
using Microsoft.Win32;



namespace SimpleWizard.Applications.Logic
{
    class RemoteDesktopManager : LockableObject, IRemoteDesktopManager
    {
        //permissions 
        private static bool havePermissionsOnKey(RegistryPermissionAccess accessLevel, string key) {
            try {
                RegistryPermission permissionToCheck 
                    = new RegistryPermission(accessLevel, key);

                permissionToCheck.Demand();

                //no exception thrown if we made it this far.
                return true;
              }
              catch (System.Security.SecurityException) {
                return false;
              }
        }
        private static bool canWriteKey(string key) {
            return havePermissionsOnKey(RegistryPermissionAccess.Write, key);
        }
        private static bool canReadKey(string key) {
            return havePermissionsOnKey(RegistryPermissionAccess.Read, key);
        }



        //Registry utils
        private static object getHKLMKeyValue(string subkey, string property) {

            // On a 64-bit OS the 64-bit view is opened, so a 32-bit process reads the native keys
            // rather than the redirected WOW6432Node copy.
            var rv = (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            // Both handles are released when the value has been read.
            using (var regBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, rv))
            using (var regSubKey = regBaseKey.OpenSubKey(subkey, false)) //default false
            {
                // An absent subkey gives a null regSubKey, and this call throws; an absent value
                // returns null.
                return regSubKey.GetValue(property);
            }
        }
        private static void setHKLMKeyValue(string subkey, string property, object value) {

            var rv = (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            // Both handles are released, also when the write throws.
            using (var regBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, rv))
            using (var regSubKey = regBaseKey.OpenSubKey(subkey, true))
            {
                // The stored kind follows the boxed type, so an int is stored as a DWORD; Flush
                // writes it out before the handles close.
                regSubKey.SetValue(property, value);
                regSubKey.Flush();
            }
           

        }


        private static bool canWriteHKLMKey(string subkey) {

            try {
                var rv = (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                // Success here only means the subkey opened writable (or was absent, giving null);
                // no value is written, and both handles are released at once.
                using (var regBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, rv))
                using (regBaseKey.OpenSubKey(subkey, true))
                {
                }
            }

            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the current Windows token for the built-in Administrators group; under UAC a
        /// process that is not elevated gets false. Any exception also yields false.
        /// </summary>
        public static bool IsAdministratorRole() {
            try {

                //get current identity
                var wi = WindowsIdentity.GetCurrent();
                var wp = new WindowsPrincipal(wi);
                return wp.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException) {
                return false;
            }
                catch (Exception )
            {
                return false;
            }
        }


        //Remote desktop utils

        private int getKey_DenyTSConnections() {

            // The cast unboxes an int, so the value must exist and be a DWORD; a missing value is
            // null and makes the cast throw.
            return (int)getHKLMKeyValue(@"SYSTEM\CurrentControlSet\Control\Terminal Server", "fDenyTSConnections");
        }


        private void setKey_DenyTSConnections(int value) {

            setHKLMKeyValue(@"SYSTEM\CurrentControlSet\Control\Terminal Server", "fDenyTSConnections", value);
        }

        private int getKey_UserAuthentication() {

            return (int)getHKLMKeyValue(@"SYSTEM\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp", "UserAuthentication");
        }

        private void setKey_UserAuthentication(int value) {

            setHKLMKeyValue(@"SYSTEM\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp", "UserAuthentication", value);
        }



        //public accessors
        public bool IsRemoteDesktopConfigReadable() {

            try
            {
                // Unlike the writable check, this passes the key with a hive prefix, as
                // RegistryPermission names whole key paths rather than subkeys of an opened hive.
                return canReadKey(@"HKLM\SYSTEM\CurrentControlSet\Control\Terminal Server");
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }

        }

        public bool IsRemoteDesktopConfigWritable() {
            try
            {
                return canWriteHKLMKey(@"SYSTEM\CurrentControlSet\Control\Terminal Server");
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
        }

        /// <summary>
        /// Only SecurityException is turned into false; other failures from the read or the cast
        /// reach the caller.
        /// </summary>
        public bool IsRemoteDesktopEnabled() {
            try
            {
            int state = getKey_DenyTSConnections();
            //1 = no, 0 = yes
            return (state == 0);
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
        }

        /// <summary>
        /// Any nonzero UserAuthentication counts as enabled, not just 1.
        /// </summary>
        public bool IsRemoteDesktopNLAEnabled() {

            try
            {
            int state = getKey_UserAuthentication();
            //0 = disabled, 1 = enabled
            return (state != 0);
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
        }

        public void DisableRemoteDesktop() {

            setKey_DenyTSConnections(1);
          
        }

        /// <summary>
        /// Allows connections and sets UserAuthentication to 0, which turns off Network Level
        /// Authentication; if the first write throws, the second is never made.
        /// </summary>
        public void EnableRemoteDesktop() {

            setKey_DenyTSConnections(0);
            setKey_UserAuthentication(0);
        }

        /// <summary>
        /// Same as EnableRemoteDesktop except that UserAuthentication is set to 1, so clients must
        /// authenticate before a session starts.
        /// </summary>
        public void EnableRemoteDesktopNLA()
        {
            setKey_DenyTSConnections(0);
            setKey_UserAuthentication(1);
        }

        /// <summary>
        /// UseShellExecute lets the shell locate systempropertiesremote.exe, and Start returns
        /// without waiting for the dialog.
        /// </summary>
        public void InvokeNativeDialog() {

            // Disposing releases only this handle; the dialog keeps running.
            using (var process = new Process
            {
                EnableRaisingEvents = false,
                StartInfo = { FileName = "systempropertiesremote.exe", UseShellExecute = true }
            })
            {
                process.Start();
            }
        }



        public string GetIPAddress()
        {

  

            // Returned when the host entry has no IPv4 address.
            string sIPAddress = "unknown";

            IPHostEntry HostEntry = Dns.GetHostEntry((Dns.GetHostName()));
            if (HostEntry.AddressList.Length > 0)
            {
                // Each IPv4 match overwrites the one before, so the last wins: with an IPv6 entry
                // followed by two IPv4 entries, the second IPv4 entry is returned.
                foreach (IPAddress ip in HostEntry.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        sIPAddress = ip.ToString();
                    }
                }
            }
            return sIPAddress;
        }


        public string GetUserName()
        {
            return System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        }


    }
}
