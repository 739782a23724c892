using System.Collections.Generic;
using System.ComponentModel;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// One profile of a switch: function, press actions and LED.
    /// </summary>
    public interface ICyvetiaSwitchProfile : INotifyPropertyChanged
    {
        int FunctionType { get; set; }

        IList<ICyvetiaAction> Actions { get; }

        int LEDMode { get; set; }

        short LEDColor { get; set; }
    }
}
