/*
 * Checks and changes Remote Desktop and NLA state, tells whether its configuration can be read or
 * written, opens the native dialog, and reports IP address and user name.
 */
namespace SimpleWizard.Applications.Logic
{
    public interface IRemoteDesktopManager
    {
        bool IsRemoteDesktopConfigReadable();
        bool IsRemoteDesktopConfigWritable();
        bool IsRemoteDesktopEnabled();
        bool IsRemoteDesktopNLAEnabled();

        void DisableRemoteDesktop();
        void EnableRemoteDesktop();
        void EnableRemoteDesktopNLA();

        void InvokeNativeDialog();

        string GetIPAddress();
        string GetUserName();
    }
}
