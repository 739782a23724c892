using System;
using System.ComponentModel.Composition;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    /// <summary>
    /// Exported under the class type, not ICyvetiaAction, so only imports asking for CyvetiaAction get
    /// it; NonShared gives a fresh object on each request.
    /// </summary>
    [Export(typeof(CyvetiaAction))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CyvetiaAction : BasePropertyAwareObject, ICyvetiaAction
    {
        private int _Action;
        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public int Action
        {
            get => _Action;
            set
            {
                if (_Action != value)
                {
                    _Action = value;
                    SendPropertyChanged(() => Action);
                }
            }
        }


    }
}
