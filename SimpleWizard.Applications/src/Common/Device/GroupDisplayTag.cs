using System.ComponentModel.Composition;
using System.Linq;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;

namespace SimpleWizard.Applications.Common.Device
{
    /// <summary>
    /// Shows one DALI group with the device tags in it. NonShared, so each request gives a new
    /// group.
    /// </summary>
    [Export(typeof(IGroupDisplayTag))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GroupDisplayTag : CyvetiaGroup, IGroupDisplayTag
    {
        private readonly AsyncObservableCollection<IDeviceDisplayTag> _DevicesCollection = new AsyncObservableCollection<IDeviceDisplayTag>();

        /// <summary>
        /// Groups 0 to 15 are named G01 to G16, as in the report.
        /// </summary>
        public string GroupName
        {
            get { return string.Format("G{0:00}", GroupId + 1); }
        }

        public AsyncObservableCollection<IDeviceDisplayTag> DevicesCollection
        {
            get { return _DevicesCollection; }
        }

        /// <summary>
        /// The tag becomes used and takes this group's address.
        /// </summary>
        public bool AddDevice(IDeviceDisplayTag deviceTag)
        {
            if (_DevicesCollection.Contains(deviceTag))
            {
                return false;
            }
            _DevicesCollection.Add(deviceTag);
            AddDevice(deviceTag.Device);
            deviceTag.IsUsed = true;
            deviceTag.GroupAddress = GroupId;
            return true;
        }

        /// <summary>
        /// The tag becomes unused; the device leaves the group when none of its tags is left.
        /// </summary>
        public bool RemoveDevice(IDeviceDisplayTag deviceTag)
        {
            if (!_DevicesCollection.Remove(deviceTag))
            {
                return false;
            }
            if (!_DevicesCollection.Any(tag => tag.Device == deviceTag.Device))
            {
                RemoveDevice(deviceTag.Device);
            }
            deviceTag.IsUsed = false;
            return true;
        }
    }
}
