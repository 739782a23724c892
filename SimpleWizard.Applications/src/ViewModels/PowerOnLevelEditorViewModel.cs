/*
 * Edits the power-on level of a BallastData object handed in by its owner. The view's selector
 * sends a value through SetValueCommand; SetValue parses it, writes it into
 * BallastData.PowerOnLevel in place and closes the selector. The editor keeps no level of its own,
 * so BallastData must be set before a value is chosen.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows.Input;

using System.Waf.Applications;

using Lorsalix.App.UI.WPF.Common;

using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Applications.ViewModels
{
    /// <summary>
    /// NonShared, so each configuration page gets its own editor.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PowerOnLevelEditorViewModel : AppViewModel<IPowerOnLevelEditorView>
    {
        private ICommand _SetValueCommand;
        private bool _IsSelectorOpen;

        private BallastData _ballastData;

        [ImportingConstructor]
        public PowerOnLevelEditorViewModel(IPowerOnLevelEditorView view) : base(view) { }

        public ICommand SetValueCommand
        {
            get { return _SetValueCommand; }
            set
            {
                if (_SetValueCommand != value)
                {
                    _SetValueCommand = value;
                    // Raised by name, so this string must follow any rename of the property.
                    RaisePropertyChanged("SetValueCommand");
                }
            }
        }

        public bool IsSelectorOpen
        {
            get { return _IsSelectorOpen; }
            set
            {
                if (_IsSelectorOpen != value)
                {
                    _IsSelectorOpen = value;
                    RaisePropertyChanged("IsSelectorOpen");
                }
            }
        }

        public BallastData BallastData
        {
            get { return _ballastData; }
            set
            {
                // Only a different object reference raises the change; edits inside the same
                // object do not pass through here.
                if (_ballastData != value)
                {
                    _ballastData = value;
                    RaisePropertyChanged(() => BallastData);
                }
            }
        }

        protected override void WireCommands()
        {
            _SetValueCommand = new DelegateCommand(SetValue);
        }

        #region Command handlers

        protected void SetValue(object param)
        {
            int value;

            if (param != null && int.TryParse(param.ToString(), out value))
            {
                // Throws if BallastData is null. The cast truncates values outside 0 to 255.
                BallastData.PowerOnLevel.Value = (byte)value;
                // The level was changed inside the existing object without replacing the
                // reference, so the notification is raised by hand to make bindings re-read it.
                RaisePropertyChanged(() => BallastData);
            }

            // Closes the selector whether or not a value was stored.
            IsSelectorOpen = false;
        }
        #endregion
    }
}
