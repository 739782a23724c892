/*
 * Edits one fade setting held as a single byte, shown as either a fade rate or a fade time
 * depending on EditorMode. The view's selector sends a chosen value through SetValueCommand, and
 * SetValue parses it, stores it through FadeValue, then closes the selector by clearing
 * IsSelectorOpen. FadeText and MinValue are computed on each read from the byte and the current
 * mode, with the text formatting delegated to DaliQueryHelper. Being NonShared, each import gets
 * its own editor with its own value and mode.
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
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FadeEditorViewModel : AppViewModel<IFadeEditorView>
    {
        /// <summary>
        /// Rate and time share one byte; the mode selects the minimum value and how FadeText
        /// formats it.
        /// </summary>
        public enum FadeEditorMode
        {
            FadeEditorModeFadeRate = 0,
            FadeEditorModeFadeTime = 1,
        }

        private ICommand _SetValueCommand;
        private bool _IsSelectorOpen;

        /// <summary>
        /// Starts at 8 until RefreshData supplies the device value.
        /// </summary>
        private byte _FadeValue = 8;

        /// <summary>
        /// Fade time is the default, so IsFadeTimeMode is true and MinValue is 0 until EditorMode
        /// is set to rate.
        /// </summary>
        private FadeEditorMode _editorMode = FadeEditorMode.FadeEditorModeFadeTime;

        [ImportingConstructor]
        public FadeEditorViewModel(IFadeEditorView view) : base(view)
        {
        }

        public bool IsFadeTimeMode
        {
            // These two flags compare against single members, so a value cast from outside the two
            // named members makes both false.
            get { return _editorMode == FadeEditorMode.FadeEditorModeFadeTime; }
        }

        public bool IsFadeRateMode
        {
            get { return _editorMode == FadeEditorMode.FadeEditorModeFadeRate; }
        }

        public string FadeText
        {
            get
            {
                // Any mode that is not fade time is formatted as a rate, so an undefined mode
                // value shows rate text here while IsFadeRateMode reads false.
                if (!IsFadeTimeMode)
                {
                    return DaliQueryHelper.GetFadeRateText(_FadeValue, false, false);
                }

                return DaliQueryHelper.GetFadeTimeText(_FadeValue, false, false);
            }
        }

        /// <summary>
        /// Fade rate starts at 1 and fade time at 0.
        /// </summary>
        public int MinValue
        {
            get
            {
                // The same test as FadeText, so the minimum and the text always agree on which
                // mode applies.
                if (!IsFadeTimeMode)
                {
                    return 1;
                }

                return 0;
            }
        }

        public FadeEditorMode EditorMode
        {
            get { return _editorMode; }
            set
            {
                if (_editorMode != value)
                {
                    _editorMode = value;
                    // FadeText and MinValue depend on the mode, so they are announced too.
                    RaisePropertyChanged(() => EditorMode);
                    RaisePropertyChanged(() => IsFadeTimeMode);
                    RaisePropertyChanged(() => IsFadeRateMode);
                    RaisePropertyChanged(() => FadeText);
                    RaisePropertyChanged(() => MinValue);
                }
            }
        }

        public ICommand SetValueCommand
        {
            get { return _SetValueCommand; }
            set
            {
                if (_SetValueCommand != value)
                {
                    _SetValueCommand = value;
                    // Raised by name rather than by expression, so renaming the property means
                    // updating this string too.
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

        public byte FadeValue
        {
            get { return _FadeValue; }
            set
            {
                // Assigning the value already held raises no notifications.
                if (_FadeValue != value)
                {
                    _FadeValue = value;
                    RaisePropertyChanged(() => FadeValue);

                    // FadeText is derived from the byte, so bindings to it are told to re-read as
                    // well.
                    RaisePropertyChanged(() => FadeText);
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

            // A parameter such as "12" stores 12; text that does not parse leaves the value
            // unchanged.
            if (param != null && int.TryParse(param.ToString(), out value))
            {
                // Goes through the property so FadeText is refreshed. The cast truncates, so 256
                // becomes 0.
                FadeValue = (byte)value;
            }

            // The selector closes even when the parameter was null or did not parse.
            IsSelectorOpen = false;
        }
        #endregion
    }
}
