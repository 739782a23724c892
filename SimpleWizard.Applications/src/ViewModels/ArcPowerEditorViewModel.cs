/*
 * Edits a single ArcPowerLevel byte, exposed as Scene, together with a SceneEnabled flag derived
 * from it, where 255 means disabled. SetLevelCommand parses its parameter into that byte and
 * clears IsSelectorOpen. The part is marked non-shared, so each import gets its own instance and
 * its own level.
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
    [PartCreationPolicy(CreationPolicy.NonShared), Export]
    public class ArcPowerEditorViewModel : AppViewModel<IArcPowerEditorView>
    {
        private ICommand _SetLevelCommand;
        private bool _IsSelectorOpen;
        /// <summary>
        /// Starts at 0, so SceneEnabled is true until a level object is assigned.
        /// </summary>
        private ArcPowerLevel _Scene = new ArcPowerLevel(0);
        private bool _isForSceneLevel;
        private string _sceneName;

        [ImportingConstructor]
        public ArcPowerEditorViewModel(IArcPowerEditorView view): base(view) {}

        
        public ICommand SetLevelCommand
        {
            get { return _SetLevelCommand; }
            set
            {
                if (_SetLevelCommand != value)
                {
                    _SetLevelCommand = value;
                    RaisePropertyChanged("SetLevelCommand");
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
                    RaisePropertyChanged(() => IsSelectorOpen);
                }
            }
        }

        /// <summary>
        /// Flag determining whether this editor is for
        /// edit a normal scene level value or for
        /// the minimum or maximum level value.
        /// </summary>
        public bool IsForSceneLevel
        {
            get { return _isForSceneLevel; }
            set
            {
                if (_isForSceneLevel != value)
                {
                    _isForSceneLevel = value;
                    RaisePropertyChanged(() => IsForSceneLevel);
                }
            }
        }

        /// <summary>
        /// Indicate whether this editor is enabled for edit a normal scene level value
        /// i.e. not equal to 0xFF.
        /// </summary>
        public bool SceneEnabled
        {
            get
            {
                return (Scene.Value != 255);
            }
            set
            {
                // Disabling stores 255. Enabling a level that holds 255 sets 254, the highest
                // value still counted as enabled. Enabling a level that is already enabled keeps
                // its value.
                if (value == false)
                {
                    Scene.Value = 255;
                }
                else
                {
                    if (Scene.Value == 255)
                        Scene.Value = 254;
                }

                // Scene is changed in place and its reference stays the same, so Scene and
                // SceneEnabled are raised explicitly for bindings to re-read them.
                RaisePropertyChanged(() => Scene);
                RaisePropertyChanged(() => SceneEnabled);
            }
        }

        public string SceneName
        {
            get { return _sceneName; }
            set
            {
                if (_sceneName != value)
                {
                    _sceneName = value;
                    RaisePropertyChanged(() => SceneName);
                }
            }
        }

        public ArcPowerLevel Scene
        {
            get { return _Scene; }
            // Assigning a different level object also raises SceneEnabled, because that flag is
            // computed from Scene.Value.
            set { if (_Scene != value) { _Scene = value; RaisePropertyChanged(() => Scene); RaisePropertyChanged(() => SceneEnabled);} }
        }

        protected override void WireCommands()
        {
            _SetLevelCommand = new DelegateCommand(SetLevel);
        }
        #region Command handlers

        protected void SetLevel(object param)
        {
            int value;

            // A parameter whose text is "128" stores 128. The byte cast keeps only the low eight
            // bits, so "300" stores 44 and "-1" stores 255, which disables the scene.
            if (_Scene != null && param != null && int.TryParse(param.ToString(), out value))
            {
                _Scene.Value = (byte)value;
                RaisePropertyChanged(() => Scene);
                RaisePropertyChanged(() => SceneEnabled);
            }

            // Runs even when the parameter is null or does not parse, so choosing any entry closes
            // the selector.
            IsSelectorOpen = false;
        }
        #endregion
    }
}
