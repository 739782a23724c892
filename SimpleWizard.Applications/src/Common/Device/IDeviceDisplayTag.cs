/*
 * Describes the bindable display entry for an ICyvetiaDevice: editable name, icon, usage, group
 * address and slave flag, plus read-only target, colour and slave-type text for the view.
 */
using System.ComponentModel;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;

namespace SimpleWizard.Applications.Common.Device
{
    public interface IDeviceDisplayTag : INotifyPropertyChanged
    {
        string Name { get; set; }
        string Icon { get; set; }
        string IconTooltip { get; }
        bool IsUsed { get; set; }
        ICyvetiaDevice Device { get; }

        string TargetIcon { get; }
        string TargetTooltip { get; }

        int GroupAddress { get; set; }

        bool IsSlave { get; set; }

        string ColourCode { get; }

        string SlaveType { get; }
    }
}
