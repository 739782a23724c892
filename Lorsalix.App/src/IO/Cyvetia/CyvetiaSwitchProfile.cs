using System.Collections.Generic;
using Lorsalix.App.IO.Common;
using Lorsalix.App.Common;

namespace Lorsalix.App.IO.Cyvetia
{
    /// <summary>
    /// One switch profile: function type, the four press actions and the LED mode and colour.
    /// </summary>
    public class CyvetiaSwitchProfile : BasePropertyAwareObject, ICyvetiaSwitchProfile
    {
        private int _FunctionType;
        /// <summary>
        /// Get or set the function type.
        /// </summary>
        public int FunctionType
        {
            get
            {
                return _FunctionType;
            }
            set
            {
                if (_FunctionType != value)
                {
                    _FunctionType = value;
                    SendPropertyChanged(() => this.FunctionType);
                }
            }
        }

        private readonly IList<ICyvetiaAction> _Actions;
        /// <summary>
        /// The press actions, one per action slot of a set (ActionSet.ActionLength).
        /// </summary>
        public IList<ICyvetiaAction> Actions
        {
            get
            {
                return _Actions;
            }
        }

        private int _LEDMode;
        /// <summary>
        /// Get or set the LED mode.
        /// </summary>
        public int LEDMode
        {
            get
            {
                return _LEDMode;
            }
            set
            {
                if (_LEDMode != value)
                {
                    _LEDMode = value;
                    SendPropertyChanged(() => this.LEDMode);
                }
            }
        }

        private short _LEDColor;
        /// <summary>
        /// Get or set the LED colour (2 bits).
        /// </summary>
        public short LEDColor
        {
            get
            {
                return _LEDColor;
            }
            set
            {
                if (_LEDColor != value)
                {
                    _LEDColor = value;
                    SendPropertyChanged(() => this.LEDColor);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyvetiaSwitchProfile"/> class.
        /// </summary>
        public CyvetiaSwitchProfile()
        {
            _Actions = new List<ICyvetiaAction>();
            for (int index = 0; index < ActionSet.ActionLength; index++)
            {
                _Actions.Add(new CyvetiaAction());
            }
        }
    }
}
