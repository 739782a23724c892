/*
 * Presents one control gear's configuration through child editors: six level editors, two fade
 * editors and a power-on level editor, each taken from the view model factory in the constructor.
 * Assigning a new BallastData pushes its maximum, minimum, four scene levels and fade values into
 * those editors through RefreshData. The level editors receive the same ArcPowerLevel objects that
 * BallastData holds, so changes made in them land in BallastData directly. UpdateBallastDataFromUi
 * copies only the fade time and fade rate back. EditedDevice follows EditedDeviceDisplay. The
 * commands stay unset because WireCommands does nothing.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows.Input;

using System.Waf.Applications;

using Lorsalix.App.IO.Common;
using Lorsalix.App.UI.WPF.Common;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Common.Device;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Applications.ViewModels
{
    [Export]
    public class ControlGearConfigurationViewModel : NavigableViewModel<IControlGearConfigurationView>
    {
        private IDeviceDisplayTag _editedDeviceDisplay;
        private ICyvetiaDevice _editedDevice;
        private BallastData _ballastData;

        private ICommand _readCommand;
        private ICommand _resetCommand;
        private ICommand _updateCommand;

        [ImportingConstructor]
        public ControlGearConfigurationViewModel(IControlGearConfigurationView view) : base(view)
        {
            // ArcPowerEditorViewModel is marked non-shared, so each Get is expected to give a
            // separate editor. The minimum and maximum editors are flagged as not being scene
            // levels.
            MaxLevelEditor = ViewModelFactory.DefaultInstance.Get<ArcPowerEditorViewModel>();
            MaxLevelEditor.IsForSceneLevel = false;
            
            MinLevelEditor = ViewModelFactory.DefaultInstance.Get<ArcPowerEditorViewModel>();
            MinLevelEditor.IsForSceneLevel = false;

            Scene1LevelEditor = ViewModelFactory.DefaultInstance.Get<ArcPowerEditorViewModel>();
            Scene1LevelEditor.IsForSceneLevel = true;
            Scene1LevelEditor.SceneName = @"Scene 01";

            Scene2LevelEditor = ViewModelFactory.DefaultInstance.Get<ArcPowerEditorViewModel>();
            Scene2LevelEditor.IsForSceneLevel = true;
            Scene2LevelEditor.SceneName = @"Scene 02";

            Scene3LevelEditor = ViewModelFactory.DefaultInstance.Get<ArcPowerEditorViewModel>();
            Scene3LevelEditor.IsForSceneLevel = true;
            Scene3LevelEditor.SceneName = @"Scene 03";

            // This editor is fed from Scenes[14] in RefreshData and labelled as the warn scene.
            Scene15LevelEditor = ViewModelFactory.DefaultInstance.Get<ArcPowerEditorViewModel>();
            Scene15LevelEditor.IsForSceneLevel = true;
            Scene15LevelEditor.SceneName = @"Warn Scene";


            // One view model type serves both fade editors, and EditorMode tells them apart.
            FadeTimeEditor = ViewModelFactory.DefaultInstance.Get<FadeEditorViewModel>();
            FadeTimeEditor.EditorMode = FadeEditorViewModel.FadeEditorMode.FadeEditorModeFadeTime;

            FadeRateEditor = ViewModelFactory.DefaultInstance.Get<FadeEditorViewModel>();
            FadeRateEditor.EditorMode = FadeEditorViewModel.FadeEditorMode.FadeEditorModeFadeRate;

            PowerOnLevelEditor = ViewModelFactory.DefaultInstance.Get<PowerOnLevelEditorViewModel>();
        }

        
        public ArcPowerEditorViewModel MaxLevelEditor { get; set; }
        public ArcPowerEditorViewModel MinLevelEditor { get; set; }
        public ArcPowerEditorViewModel Scene1LevelEditor { get; set; }
        public ArcPowerEditorViewModel Scene2LevelEditor { get; set; }
        public ArcPowerEditorViewModel Scene3LevelEditor { get; set; }
        public ArcPowerEditorViewModel Scene15LevelEditor { get; set; }

        public FadeEditorViewModel FadeTimeEditor { get; set; }
        public FadeEditorViewModel FadeRateEditor { get; set; }

        public PowerOnLevelEditorViewModel PowerOnLevelEditor { get; set; }

        public IDeviceDisplayTag EditedDeviceDisplay
        {
            get { return _editedDeviceDisplay; }
            set
            {
                if (_editedDeviceDisplay != value)
                {
                    _editedDeviceDisplay = value;
                    RaisePropertyChanged(() => EditedDeviceDisplay);

                    // retrieve the CyvetiaDevice from DeviceDisplayTag.
                    EditedDevice = EditedDeviceDisplay.Device;
                }
            }
        }

        public ICyvetiaDevice EditedDevice
        {
            get { return _editedDevice; }
            set
            {
                if (_editedDevice != value)
                {
                    _editedDevice = value;
                    RaisePropertyChanged(() => EditedDevice);
                }
            }
        }

        public BallastData BallastData
        {
            get { return _ballastData; }
            set
            {
                if (_ballastData != value)
                {
                    _ballastData = value;
                    RaisePropertyChanged(() => BallastData);

                    // Update UI contents.

                    RefreshData();
                }
            }
        }

        #region Commands
        public ICommand ReadCommand
        {
            get { return _readCommand; }
            set { if (_readCommand != value) { _readCommand = value; RaisePropertyChanged(() => ReadCommand); } }
        }

        public ICommand ResetCommand
        {
            get { return _resetCommand; }
            set { if (_resetCommand != value) { _resetCommand = value; RaisePropertyChanged(() => ResetCommand); } }
        }

        public ICommand UpdateCommand
        {
            get { return _updateCommand; }
            set { if (_updateCommand != value) { _updateCommand = value; RaisePropertyChanged(() => UpdateCommand); } }
        }
        #endregion

        protected override void WireCommands()
        {
            // ignore. The main view will tell this viewmodel
            // when to update the ballast info.
        }


        protected void RefreshData()
        {
            // Each level editor receives the ArcPowerLevel object itself, not a copy of its value.
            MaxLevelEditor.Scene = BallastData.Maximum;
            MinLevelEditor.Scene = BallastData.Minimum;

            // Scenes must hold at least 15 entries because index 14 is read. Indexes 0, 1, 2 and
            // 14 feed the four scene editors.
            Scene1LevelEditor.Scene = BallastData.Scenes[0];
            Scene2LevelEditor.Scene = BallastData.Scenes[1];
            Scene3LevelEditor.Scene = BallastData.Scenes[2];
            Scene15LevelEditor.Scene = BallastData.Scenes[14];

            FadeTimeEditor.FadeValue = BallastData.FadeTime;
            FadeRateEditor.FadeValue = BallastData.FadeRate;

            // The power-on editor receives the whole BallastData object rather than a single
            // level.
            PowerOnLevelEditor.BallastData = BallastData;
        }

        private void UpdateFadeTimeAndFadeRateFromEditor()
        {
            // Only the two fade values are written back here; the level values are not copied.
            BallastData.FadeTime = FadeTimeEditor.FadeValue;
            BallastData.FadeRate = FadeRateEditor.FadeValue;
        }

        public void UpdateBallastDataFromUi()
        {
            UpdateFadeTimeAndFadeRateFromEditor();
        }
    }
}
