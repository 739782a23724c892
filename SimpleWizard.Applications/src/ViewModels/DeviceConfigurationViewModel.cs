using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;

using Lorsalix.App.Common;
using Lorsalix.App.DALI.Common;
using Lorsalix.App.IO.Common;
using Lorsalix.App.UI.Helper;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.DragDrop;
using Lorsalix.App.UI.WPF.Helper;

using DeviceInfo;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Common.Device;
using SimpleWizard.Applications.Logic;
using SimpleWizard.Applications.Views;

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SimpleWizard.Applications.ViewModels
{
    using MigraDoc = MigraDocCore;

    [System.ComponentModel.Composition.Export]
    public class DeviceConfigurationViewModel : NavigableViewModel<IDeviceConfigurationView>
    {
        private const int EcdConfigPerPage = 5;
        /// <summary>
        /// Page kinds of the PDF report. DoReport builds its page list from these values, and
        /// AddContentExcludingEcdConfiguration picks a table layout by them, while EcdConfiguration
        /// pages go through AddContentForEcdConfiguration and the SignPage through AddSignPara.
        /// </summary>
        private enum ReportType
        {
            EcgGroup,
            EcgScene,
            EcgConfiguration,
            EcdGroup,
            EcdConfiguration,
            SignPage,
        }
        /// <summary>
        /// One planned report page, created in DoReport before any rendering so the total page
        /// count is known for every footer. PageNumberForType is 1 or 2 on ECD group pages and
        /// selects addresses 0-31 or 32-63 in AddEcdGroups; on ECD configuration pages it numbers
        /// the pages, but the address where each page starts is tracked separately in DoReport.
        /// </summary>
        private struct ReportPageInfo
        {
            public readonly ReportType Type;
            public readonly int PageNumberForType;
            public string PageTitle;
            public DaliLine Line;
            public ReportPageInfo(ReportType type, int pageNumber, string title, DaliLine line)
            {
                this.Type = type;
                this.PageNumberForType = pageNumber;
                this.PageTitle = title;
                this.Line = line;
            }
        }
        /// <summary>
        /// Signals that a background ReadControlGear finished successfully; UpdateControlGear
        /// resets it before writing and VerifyWrittenValues waits on it. As an AutoResetEvent, one
        /// successful wait consumes the signal, so each verification needs a read that completes
        /// after the reset.
        /// </summary>
        private readonly EventWaitHandle _waitHandleForReadComplete = new AutoResetEvent(false);

        #region Private Fields

        private AsyncObservableCollection<IDeviceDisplayTag> _ControlDevices;
        private AsyncObservableCollection<IDeviceDisplayTag> _ControlGears;
        /// <summary>
        /// Sixteen group tags rebuilt by InitialiseGroups on every device refresh; each tag's
        /// position in the list equals its GroupId.
        /// </summary>
        private IList<IGroupDisplayTag> _Groups;
        /// <summary>
        /// Drag handlers parallel to _Groups; SplitIntoGroup indexes this list by group number and
        /// takes the group tag from the handler's Source.
        /// </summary>
        private IList<IDragDropViewModel> _DragDropHandlers;
        /// <summary>
        /// Drag handler for the control gear list. DoPreActivate creates it, and UpdateDevices
        /// repoints its Source and DropDestination to each new ControlGears collection.
        /// </summary>
        private IDragDropViewModel _ControlGearsHandler;
        private ISimpleDeviceManager _Manager;
        /// <summary>
        /// Line whose devices are shown; starts at Line A and changes only through the
        /// LineASelected setter.
        /// </summary>
        private DaliLine _SelectedLine;
        private DateTime? _LastUpdateTime;
        /// <summary>
        /// Progress and status sink shared with the device manager through the Manager setter;
        /// DoReport and ReadAllConfiguration report their progress through it.
        /// </summary>
        private ITestResult _Result;
        /// <summary>
        /// Configuration panel currently shown, one of the three panel models below, or null when
        /// no panel is open.
        /// </summary>
        private IAppViewModel _ActiveConfiguration;
        /// <summary>
        /// Panel models fetched once in the constructor with their buttons bound to this class's
        /// methods, so ShowConfiguration only swaps which one is active and sets the device it
        /// edits.
        /// </summary>
        private readonly SwitchConfigurationViewModel _SwitchConfiguration;
        private readonly SensorConfigurationViewModel _SensorConfiguration;
        private readonly ControlGearConfigurationViewModel _ControlGearConfiguration;
        private ICommand _ShowConfigurationCommand;
        private ICommand _reportCommand;

        #endregion // Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of DeviceConfigurationViewModel.
        /// </summary>
        /// <param name="view"></param>
        [System.ComponentModel.Composition.ImportingConstructor]
        public DeviceConfigurationViewModel( IDeviceConfigurationView view ):
            base( view )
        {
            // Each panel's Read, Reset and Update commands call back into this class, which holds
            // the device manager and so performs the actual bus traffic.
            _SwitchConfiguration = ViewModelFactory.DefaultInstance.Get<SwitchConfigurationViewModel>();
            _SwitchConfiguration.ReadCommand = new AppDelegateCommand( ReadSwitch );
            _SwitchConfiguration.ResetCommand = new AppDelegateCommand( ResetSwitch );
            _SwitchConfiguration.UpdateCommand = new AppDelegateCommand( UpdateSwitch );
            _SwitchConfiguration.SlaveTypeCommand = new AppDelegateCommand( ChangeSlaveType );

            _SensorConfiguration = ViewModelFactory.DefaultInstance.Get<SensorConfigurationViewModel>();
            _SensorConfiguration.ReadCommand = new AppDelegateCommand( ReadSensor );
            _SensorConfiguration.ReadLuxCommand = new AppDelegateCommand(ReadLuxLevel);
            _SensorConfiguration.ResetCommand = new AppDelegateCommand( ResetSensor );
            _SensorConfiguration.UpdateCommand = new AppDelegateCommand( UpdateSensor );

            _ControlGearConfiguration = ViewModelFactory.DefaultInstance.Get<ControlGearConfigurationViewModel>();
            _ControlGearConfiguration.ReadCommand = new AppDelegateCommand( ReadControlGear );
            _ControlGearConfiguration.ResetCommand = new AppDelegateCommand( ResetControlGear );
            _ControlGearConfiguration.UpdateCommand = new AppDelegateCommand( UpdateControlGear );

            _SelectedLine = DaliLine.LineA;

            // Create a new ITestResult
            _Result = ObjectComposer.DefaultInstance.Get<ITestResult>();
        }

        #endregion // Constructors

        #region Public Properties

        /// <summary>
        /// Tags for the ECDs on the selected line, with each slave or embedded-switch tag placed
        /// right after its master. UpdateDevices replaces the whole collection, and the setter
        /// raises the change notification only for a different instance.
        /// </summary>
        public AsyncObservableCollection<IDeviceDisplayTag> ControlDevices
        {
            get
            {
                return _ControlDevices;
            }
            set
            {
                if ( _ControlDevices != value )
                {
                    _ControlDevices = value;
                    RaisePropertyChanged( () => ControlDevices );
                }
            }
        }

        /// <summary>
        /// Tags for the ECGs on the selected line, also replaced as a whole by UpdateDevices, which
        /// then points ControlGearsHandler at the new collection.
        /// </summary>
        public AsyncObservableCollection<IDeviceDisplayTag> ControlGears
        {
            get
            {
                return _ControlGears;
            }
            set
            {
                if ( _ControlGears != value )
                {
                    _ControlGears = value;
                    RaisePropertyChanged( () => ControlGears );
                }
            }
        }

        public IList<IGroupDisplayTag> Groups
        {
            get
            {
                return _Groups;
            }
            set
            {
                if ( _Groups != value )
                {
                    _Groups = value;
                    RaisePropertyChanged( () => Groups );
                }
            }
        }

        public IList<IDragDropViewModel> DragDropHandlers
        {
            get
            {
                return _DragDropHandlers;
            }
            set
            {
                if ( _DragDropHandlers != value )
                {
                    _DragDropHandlers = value;
                    RaisePropertyChanged( () => DragDropHandlers );
                }
            }
        }

        public IDragDropViewModel ControlGearsHandler
        {
            get
            {
                return _ControlGearsHandler;
            }
            set
            {
                if ( _ControlGearsHandler != value )
                {
                    _ControlGearsHandler = value;
                    RaisePropertyChanged( () => ControlGearsHandler );
                }
            }
        }


        /// <summary>
        /// Assigning a different manager also hands it this model's result object, so progress from
        /// manager calls lands in the status shown by this step. Assigning the same instance again
        /// does nothing, because of the equality check.
        /// </summary>
        public ISimpleDeviceManager Manager
        {
            get
            {
                return _Manager;
            }
            set
            {
                if ( _Manager != value )
                {
                    _Manager = value;
                    RaisePropertyChanged( () => Manager );
                    _Manager.Result = _Result;
                }
            }
        }

        /// <summary>
        /// True while Line A is shown. The setter acts only when the requested value differs from
        /// the current selection, then maps true to Line A and false to Line B and reloads both
        /// device lists for that line through UpdateDevicesAll, which needs the manager to be set.
        /// </summary>
        public bool LineASelected
        {
            get
            {
                return ( _SelectedLine == DaliLine.LineA );
            }
            set
            {
                // For example, with Line B shown and value true, the left side is false, so the
                // comparison yields true and the switch happens.
                var selectionChanged = ( _SelectedLine == DaliLine.LineA ) != value;

                if ( selectionChanged )
                {
                    _SelectedLine = ( value ? DaliLine.LineA : DaliLine.LineB );

                    RaisePropertyChanged( () => LineASelected );

                    // Change the devices displayed to the set of devices on the selected line
                    UpdateDevicesAll();
                }
            }
        }

        /// <summary>
        /// Allows switching to a line only when it holds at least one device. The value is read
        /// from the power supply's line memory on each access, so DoPreActivate raises its change
        /// notification to refresh the view.
        /// </summary>
        public bool CanSwitchToLineA
        {
            get
            {
                return !IsLineEmpty( DaliLine.LineA );
            }
        }

        public bool CanSwitchToLineB
        {
            get
            {
                return !IsLineEmpty( DaliLine.LineB );
            }
        }

        /// <summary>
        /// A line is empty only when it holds no control devices and no control gears; for example,
        /// 0 ECDs plus 2 ECGs gives 2, so the line is not empty.
        /// </summary>
        private bool IsLineEmpty( DaliLine line )
        {
            var lineMemory = WizardHelper.DefaultPowerSupply.GetLine( line );
            return lineMemory.Devices.ControlDevices.Count + lineMemory.Devices.ControlGears.Count == 0;
        }

        public IAppViewModel ActiveConfiguration
        {
            get { return _ActiveConfiguration; }
            set
            {
                if ( _ActiveConfiguration != value )
                {
                    _ActiveConfiguration = value;
                    RaisePropertyChanged( () => ActiveConfiguration );
                }
            }
        }

        public ICommand ShowConfigurationCommand
        {
            get { return _ShowConfigurationCommand; }
            set
            {
                if ( _ShowConfigurationCommand != value )
                {
                    _ShowConfigurationCommand = value;
                    RaisePropertyChanged( () => ShowConfigurationCommand );
                }
            }
        }

        public ICommand ReportCommand
        {
            get { return _reportCommand; }
            set
            {
                if ( _reportCommand != value )
                {
                    _reportCommand = value;
                    RaisePropertyChanged( () => ReportCommand );
                }
            }
        }

        public ITestResult Result
        {
            get { return _Result; }
            set
            {
                if ( _Result != value )
                {
                    _Result = value;
                    RaisePropertyChanged( () => Result );
                }
            }
        }

        #endregion // Public Properties

        #region Private Methods

        /// <summary>
        /// Binds the step's commands. The report command uses CanReport as its enable check, and
        /// DoActivate asks for that check to be re-evaluated on each activation.
        /// </summary>
        protected override void WireCommands()
        {
            _ShowConfigurationCommand = new AppDelegateCommand( ShowConfiguration );

            _reportCommand = new AppDelegateCommand( GenerateReport, CanReport );
        }

        /// <summary>
        /// Enables the report while the two lines together hold at least one device of either kind.
        /// DoReport repeats the same four-count sum itself before doing any work.
        /// </summary>
        private bool CanReport( object param )
        {
            var deviceCount = 0;
            deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineA ).Devices.ControlGears.Count;
            deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineA ).Devices.ControlDevices.Count;
            deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineB ).Devices.ControlGears.Count;
            deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineB ).Devices.ControlDevices.Count;

            return deviceCount > 0;
        }

        /// <summary>
        /// Builds the footer paragraph of a page section: the generated-by text with the program
        /// version, the page position such as 3/13, and the report time, separated by tabs and
        /// centred. The paragraph is also returned because RenderPage draws it at a fixed position
        /// on the page.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Paragraph AddFooter( MigraDoc.DocumentObjectModel.Section sec, String pageInfo, string time, string versionString )
        {
            var para = sec.Footers.Primary.AddParagraph();

            para.AddText( "Generated by Zallanex/Lorsalix DALI Simple Wizard " + versionString );
            para.AddTab();
            para.AddTab();
            para.AddTab();
            para.AddText( pageInfo );
            para.AddTab();
            para.AddTab();
            para.AddText( time );

            para.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            para.Format.Font.Name = "Times New Roman";
            para.Format.Font.Size = 9;

            return para;
        }

        /// <summary>
        /// Report title paragraph repeated on every page; RenderPage draws it at the top.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Paragraph AddTitle( MigraDoc.DocumentObjectModel.Section sec )
        {
            var para = sec.AddParagraph();

            para.AddText( "DALI Simple Wizard Configuration Report" );

            para.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
            para.Format.Font.Name = "Times New Roman";
            para.Format.Font.Size = 18;
            para.Format.Font.Bold = true;

            return para;
        }

        /// <summary>
        /// Per-page heading taken from the planned page's title; left aligned, bold and smaller
        /// than the report title.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Paragraph AddPageTitle( MigraDoc.DocumentObjectModel.Section sec, String pageTitle )
        {
            var para = sec.AddParagraph();

            para.AddText( pageTitle );

            para.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            para.Format.Font.Name = "Times New Roman";
            para.Format.Font.Size = 12;
            para.Format.Font.Bold = true;

            return para;
        }

        /// <summary>
        /// Acknowledgement text of the final sign page; the leading line break adds space above it.
        /// The signature lines and name labels under it are drawn by RenderPage, not added here.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Paragraph AddSignPara( MigraDoc.DocumentObjectModel.Section sec )
        {
            var para = sec.AddParagraph();

            para.AddLineBreak();

            para.AddText( "I acknowledge that the installation and configuration has been completed and verified according to specifications as shown in the summary information above." );

            para.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Justify;
            para.Format.Font.Name = "Times New Roman";
            para.Format.Font.Size = 11;

            return para;
        }

        /// <summary>
        /// Builds the table for every page kind except ECD configuration, which paginates and uses
        /// AddContentForEcdConfiguration instead. The fill methods write into these columns by
        /// index, so the column counts set here fit them: 18 columns for group pages (address, type
        /// and sixteen groups) and 8 for ECG scene and configuration pages. The EcdConfiguration
        /// case returns an empty table with no columns.
        /// </summary>
        private Table AddContentExcludingEcdConfiguration( MigraDoc.DocumentObjectModel.Section sec, ReportType reportType, DaliLine line, int pageNumberForType, Dictionary<string, object> configDictionary )
        {
            var table = sec.AddTable();
            table.Style = "Table";

            // These tables are drawn without borders; RenderPage draws a frame around the page
            // content instead.
            table.Borders.Width = 0;
            table.Borders.Left.Width = 0;
            table.Borders.Right.Width = 0;
            table.Rows.LeftIndent = 0;

            table.Format.Font.Name = "Arial";
            table.Format.Font.Size = 8;

            switch ( reportType )
            {
                case ReportType.EcgGroup:
                    // Eighteen columns of 0.92cm give 16.56cm, inside the 17cm width RenderPage
                    // renders into.
                    for ( int i = 0; i < 18; i++ )
                    {
                        Column column = table.AddColumn( "0.92cm" );
                        column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    }

                    AddEcgGroups( table, line );
                    // MergeRight of 17 makes the type legend span all 18 columns.
                    AddEcgTypeDescription( table, 17 );
                    break;

                case ReportType.EcgScene:
                    for ( int i = 0; i < 8; i++ )
                    {
                        // Eight columns of 2cm give 16cm; the scene page fills six of them and the
                        // configuration page seven.
                        Column column = table.AddColumn( "2cm" );
                        column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    }

                    AddEcgScenes( table, line, configDictionary );
                    // Merges the legend across all eight columns.
                    AddEcgTypeDescription( table, 7 );
                    break;

                case ReportType.EcgConfiguration:
                    for ( int i = 0; i < 8; i++ )
                    {
                        Column column = table.AddColumn( "2cm" );
                        column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    }

                    AddEcgConfiguration( table, line, configDictionary );
                    AddEcgTypeDescription( table, 7 );
                    break;

                case ReportType.EcdGroup:
                    for ( int i = 0; i < 18; i++ )
                    {
                        // The type column at index 1 is 1.8cm and the other seventeen are 0.9cm,
                        // giving 1.8 + 17 x 0.9 = 17.1cm. ECD group pages add no type legend row.
                        Column column = table.AddColumn( 1 == i ? "1.8cm" : "0.9cm" );
                        column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Center;
                    }

                    AddEcdGroups( table, line, pageNumberForType );
                    break;

                case ReportType.EcdConfiguration:
                    break;
            }

            return table;
        }

        /// <summary>
        /// Creates a bordered four-column table and fills it with ECD configurations from
        /// startAddress on. It returns the address where the next page must start, or -1 when every
        /// remaining device fit. The table goes back through the out parameter because the return
        /// value drives the pagination in DoReport.
        /// </summary>
        private int AddContentForEcdConfiguration( Section sec, DaliLine line, int startAddress, Dictionary<string, object> configDictionary, out Table table )
        {
            table = sec.AddTable();
            table.Style = "Table";

            // The zero widths set here are overwritten by the width-1 settings below, so the final
            // table is bordered. RenderPage skips the page frame for these pages.
            table.Borders.Width = 0;
            table.Borders.Left.Width = 0;
            table.Borders.Right.Width = 0;
            table.Rows.LeftIndent = 0;

            table.Format.Font.Name = "Arial";
            table.Format.Font.Size = 8;

            table.Borders.Width = 1;
            table.Borders.Left.Width = 1;
            table.Borders.Right.Width = 1;

            for ( int i = 0; i < 4; i++ )
            {
                // Four columns of 4.25cm fill the 17cm render width; device headings merge across
                // all four with MergeRight = 3.
                Column column = table.AddColumn( "4.25cm" );
                column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            }

            return AddEcdConfiguration( table, line, startAddress, configDictionary );
        }

        /// <summary>
        /// Adds two rows for a switch: the first profile's four action slots, then the override
        /// settings. Each raw value is shown as the label of the option carrying that value in the
        /// view model's option lists, so the view model must already be pointed at this switch and
        /// refreshed.
        /// </summary>
        private void AddSwitchActionsAndOverride( Table table, SwitchConfigurationViewModel switchConfig, ICyvetiaSwitch cyvetiaSwitch )
        {
            // Actions
            Row row = table.AddRow();
            // A slot the view model marks unavailable leaves its cell empty; an available slot
            // whose value matches no option prints unknown.
            for ( int action = 0; action < 4; action++ )
            {
                if ( switchConfig.ActionAvailability[action] )
                {
                    string tipOfAction = switchConfig.ActionDescription[action];
                    IList<ActionTag> actions = switchConfig.ActionOptions[action];
                    // SingleOrDefault yields null when no action option carries the switch's
                    // value, which the next line turns into unknown.
                    var selectedActionTag = actions.SingleOrDefault( t => ( t.Value == cyvetiaSwitch.Profiles[0].Actions[action].Action ) );
                    string action_str = ( selectedActionTag != null ? selectedActionTag.Text : "unknown" );

                    row.Cells[action].AddParagraph( tipOfAction + " " + action_str );
                }
            }

            // Overrides
            row = table.AddRow();
            // The override label fills the first cell. The delay and warning cells are filled only
            // when the override sequence equals 254, and they read the first user sequence.
            row.Cells[0].AddParagraph( "Override: " + switchConfig.OverrideOptions.SingleOrDefault( t => ( t.Value == cyvetiaSwitch.OverrideSequence ) ).Key );
            if ( cyvetiaSwitch.OverrideSequence == 254 )
            {
                row.Cells[1].AddParagraph( "Override Delay: " + switchConfig.OverrideDelayOptions.SingleOrDefault( t => ( t.Value == cyvetiaSwitch.UserSequences[0].Delay1Value ) ).Key );
                row.Cells[2].AddParagraph( "Warning: " + switchConfig.WarningActionOptions.SingleOrDefault( t => ( t.Value == cyvetiaSwitch.UserSequences[0].Action2 ) ).Key );
                row.Cells[3].AddParagraph( "Warning Delay: " + switchConfig.WarningDelayOptions.SingleOrDefault( t => ( t.Value == cyvetiaSwitch.UserSequences[0].Delay2Value ) ).Key );
            }
        }

        /// <summary>
        /// One row with the first profile's LED mode and LED colour, each shown as its option
        /// label.
        /// </summary>
        void AddSwitchLED( Table table, SwitchConfigurationViewModel switchConfig, ICyvetiaSwitch cyvetiaSwitch )
        {
            // LED
            var row = table.AddRow();
            row.Cells[0].AddParagraph( "LED Mode: " + switchConfig.LEDModeOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSwitch.Profiles[0].LEDMode ) ).Key );
            row.Cells[1].AddParagraph( "LED Color: " + switchConfig.LEDColorOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSwitch.Profiles[0].LEDColor ) ).Key );
        }

        /// <summary>
        /// Appends one device block: a bold heading merged across the four columns, with the
        /// address as the line letter plus two digits (Line B address 7 gives B07), then
        /// type-specific rows, and a blank spacer row at the end. Unsupported devices get only a
        /// note, and device types not handled below get an Unknown device row.
        /// </summary>
        private void AddOneEcdConfiguration( Table table, DaliLine line, ICyvetiaDevice ecd, string lineName )
        {
            Row row = table.AddRow();
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].MergeRight = 3;

            if ( ecd is UnsupportedDevice )
            {
                row.Cells[0].AddParagraph( "ECD " + string.Format( "{0}{1:00}", lineName, ecd.Address ) );
                row = table.AddRow();
                row.Cells[0].AddParagraph( "Unsupported device" );
                row.Cells[0].MergeRight = 3;
            }
            else
            {
                // For supported devices the heading also carries the short type name.
                row.Cells[0].AddParagraph( "ECD " + string.Format( "{0}{1:00}", lineName, ecd.Address ) + " " + DeviceType.GetDeviceTypeShortName( ( DeviceInfo.DeviceType.SimpleWizardDeviceType )ecd.DeviceType ) );

                switch ( ( DeviceInfo.DeviceType.SimpleWizardDeviceType )ecd.DeviceType )
                {
                    case DeviceInfo.DeviceType.SimpleWizardDeviceType.SWITCH:
                        var cyvetiaSwitch = ecd as ICyvetiaSwitch;
                        if ( cyvetiaSwitch != null )
                        {
                            // The switch's labels come from a configuration view model pointed at
                            // this switch; RefreshTemplateOptions(false) fills the option lists
                            // that the lookups below search.
                            var switchConfig = ViewModelFactory.DefaultInstance.Get<SwitchConfigurationViewModel>();
                            switchConfig.EditedSwitch = cyvetiaSwitch;
                            switchConfig.RefreshTemplateOptions( false );

                            // Type
                            row = table.AddRow();
                            // Type row; AddSwitchActionsAndOverride and AddSwitchLED then append
                            // their own rows below it.
                            row.Cells[0].AddParagraph( "Switch Type: " + switchConfig.SwitchTypeOptions.SingleOrDefault( t => ( t.Value == cyvetiaSwitch.Profiles[0].FunctionType ) ).Key );

                            AddSwitchActionsAndOverride( table, switchConfig, cyvetiaSwitch );
                            AddSwitchLED( table, switchConfig, cyvetiaSwitch );

                            // The slave block is added only when the switch supports a slave and
                            // ReadAllConfiguration produced a slave object for it.
                            if ( SimpleDeviceManager.DeviceSupportSlaveStatic( cyvetiaSwitch ) && ( cyvetiaSwitch.SwitchSlave != null ) )
                            {
                                row = table.AddRow();
                                row.Cells[0].MergeRight = 3;
                                row.Cells[0].AddParagraph( " " );

                                row = table.AddRow();
                                // Slave heading with the same address label plus the slave type's
                                // name, bold and merged across the row.
                                row.Cells[0].AddParagraph( "ECD " + string.Format( "{0}{1:00}", lineName, ecd.Address ) + " " + BaseDeviceDisplayTag.GetSlaveType( cyvetiaSwitch.SlaveType ) );
                                row.Cells[0].Format.Font.Bold = true;
                                row.Cells[0].MergeRight = 3;

                                // A view model is pointed at the slave object and refreshed, so
                                // the slave lookups use options built for the slave.
                                var switchConfigSlave = ViewModelFactory.DefaultInstance.Get<SwitchConfigurationViewModel>();
                                switchConfigSlave.EditedSwitch = cyvetiaSwitch.SwitchSlave;
                                switchConfigSlave.RefreshTemplateOptions( false );
                                var cyvetiaSwitchSlave = cyvetiaSwitch.SwitchSlave;

                                // Type
                                row = table.AddRow();
                                row.Cells[0].AddParagraph( "Slave Type: " + BaseDeviceDisplayTag.GetSlaveTypeShortName( cyvetiaSwitch.SlaveType ) );

                                // For a disabled slave, this break leaves the whole device-type
                                // switch, so the slave's switch type, action and LED rows are
                                // skipped while the trailing spacer row is still added.
                                if ( cyvetiaSwitch.SlaveType == SwitchSlaveType.Disabled )
                                    break;

                                // Shares the row with the slave type, in the second cell.
                                row.Cells[1].AddParagraph( "Switch Type: " + switchConfigSlave.SwitchTypeOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSwitchSlave.Profiles[0].FunctionType ) ).Key );

                                AddSwitchActionsAndOverride( table, switchConfigSlave, cyvetiaSwitchSlave );

                                // Slave LED rows depend on ShowLedOptions for the slave, while the
                                // master's LED row is always added.
                                if ( switchConfigSlave.ShowLedOptions )
                                {
                                    AddSwitchLED( table, switchConfigSlave, cyvetiaSwitchSlave );
                                }
                            }
                        }
                        break;

                    case DeviceInfo.DeviceType.SimpleWizardDeviceType.SENSOR_595:
                    case DeviceInfo.DeviceType.SimpleWizardDeviceType.SENSOR_MULTI:
                    case DeviceInfo.DeviceType.SimpleWizardDeviceType.SENSOR_595_1P0_4P5_MTR:
                        var cyvetiaSensor = ecd as ICyvetiaSensor;
                        if ( cyvetiaSensor != null )
                        {
                            var sensorConfig = ViewModelFactory.DefaultInstance.Get<SensorConfigurationViewModel>();
                            sensorConfig.EditedSensor = cyvetiaSensor;
                            sensorConfig.RefreshUi();

                            // PE-only sensors skip the detection rows: mode, override period,
                            // sensitivity, warning sequence and the actions on received off and on
                            // commands.
                            if ( !sensorConfig.SensorIsPeOnly )
                            {
                                row = table.AddRow();
                                // Mode, override period and sensitivity of the first profile, each
                                // shown as its option label.
                                row.Cells[0].AddParagraph( "Mode: " + sensorConfig.SensorModeOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSensor.Profiles[0].DetectionMode ) ).Key );
                                row.Cells[1].AddParagraph( "Override Period: " + sensorConfig.OverridePeriodOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSensor.Profiles[0].SensorIdleOffTime ) ).Key );
                                row.Cells[2].AddParagraph( "Sensitivity: " + sensorConfig.SensitivityOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSensor.Profiles[0].PIRSensitivity ) ).Key );

                                row = table.AddRow();
                                row.Cells[0].AddParagraph( "Warning Sequence: " + sensorConfig.SensorOverrideOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSensor.Profiles[0].OffMode ) ).Key );
                                row.Cells[0].MergeRight = 3;

                                row = table.AddRow();
                                row.Cells[0].AddParagraph( "When Off command received: " + sensorConfig.OffReceivedActionOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSensor.Profiles[0].ListenOffMode ) ).Key );
                                // The off and on actions each take two cells: MergeRight = 1 joins
                                // cell 0 with cell 1, and cell 2 with cell 3.
                                row.Cells[0].MergeRight = 1;
                                // The raw listen-on mode passes through
                                // ConvertOnReceivedActionValue before the lookup, so the match is
                                // made on the converted value.
                                row.Cells[2].AddParagraph( "When On command received: " + sensorConfig.OnReceivedActionOptions.SingleOrDefault( ( t ) => ( t.Value == SensorConfigurationViewModel.ConvertOnReceivedActionValue( cyvetiaSensor.Profiles[0].ListenOnMode ) ) ).Key );
                                row.Cells[2].MergeRight = 1;
                            }

                            // PE rows appear for every sensor that supports PE, PE-only ones
                            // included. The target level prints with two decimals, while the
                            // twilight levels are cast to int, dropping any fraction, so 12.7
                            // prints as 12.
                            if ( sensorConfig.SensorSupportPe )
                            {
                                row = table.AddRow();
                                row.Cells[0].AddParagraph( "PE: " + sensorConfig.PEEnabledOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSensor.Profiles[0].IsLuxEnabled ) ).Key );
                                row.Cells[1].AddParagraph( "Target Light Level: " + string.Format( "{0:F2}", cyvetiaSensor.Profiles[0].TargetLux ) );

                                row = table.AddRow();
                                row.Cells[0].AddParagraph( "Twilight Switch: " + ( cyvetiaSensor.Profiles[0].LuxTwilightEnabled ? "Enabled" : "Disabled" ) );
                                row.Cells[1].AddParagraph( "Twilight On Level: " + ( int )cyvetiaSensor.Profiles[0].LuxTwiligthOnTarget );
                                row.Cells[2].AddParagraph( "Twilight Off Level: " + ( int )cyvetiaSensor.Profiles[0].LuxTwiligthOffTarget );
                            }

                            // A multi-sensor carries an embedded switch read by
                            // ReadAllConfiguration. Its block repeats switch type, actions and
                            // override but adds no LED rows.
                            if ( ( cyvetiaSensor.DeviceType == ( byte )DeviceInfo.DeviceType.SimpleWizardDeviceType.SENSOR_MULTI )
                                    && ( cyvetiaSensor.SwitchDevice != null ) )
                            {
                                row = table.AddRow();
                                row.Cells[0].MergeRight = 3;
                                row.Cells[0].AddParagraph( " " );

                                row = table.AddRow();
                                row.Cells[0].AddParagraph( "ECD " + string.Format( "{0}{1:00}", lineName, ecd.Address ) + " Multi-Sensor Switch" );
                                row.Cells[0].Format.Font.Bold = true;
                                row.Cells[0].MergeRight = 3;

                                var switchConfigSlave = ViewModelFactory.DefaultInstance.Get<SwitchConfigurationViewModel>();
                                switchConfigSlave.EditedSwitch = cyvetiaSensor.SwitchDevice;
                                switchConfigSlave.RefreshTemplateOptions( false );
                                var cyvetiaSwitchSlave = cyvetiaSensor.SwitchDevice;

                                // Type
                                row = table.AddRow();
                                row.Cells[0].AddParagraph( "Switch Type: " + switchConfigSlave.SwitchTypeOptions.SingleOrDefault( ( t ) => ( t.Value == cyvetiaSwitchSlave.Profiles[0].FunctionType ) ).Key );

                                AddSwitchActionsAndOverride( table, switchConfigSlave, cyvetiaSwitchSlave );
                            }
                        }
                        break;

                    default:
                        {
                            row = table.AddRow();
                            row.Cells[0].AddParagraph( "Unknown device" );
                        }
                        break;
                }
            }

            // Spacer row closing every device block, unsupported and unknown devices included.
            row = table.AddRow();
            row.Cells[0].MergeRight = 3;
            row.Cells[0].AddParagraph( " " );
        }

        /// <summary>
        /// Fills one ECD configuration page from startAddress up to address 63, looking up each
        /// address under its extended key. Before each device it checks the row count; past 48 rows
        /// it stops and returns that device's address, otherwise it returns -1. The table is then
        /// padded to at least 60 rows. Example: devices at 5, 9 and 40; if the table holds 50 rows
        /// after the device at 9, the call returns 40 and the next page starts there.
        /// </summary>
        private int AddEcdConfiguration( Table table, DaliLine line, int startAddress, Dictionary<string, object> configDictionary )
        {
            // A start outside 0-63 returns -1 at once, which also ends the pagination loops in
            // DoReport.
            if ( ( startAddress < 0 ) || ( startAddress > 63 ) )
            {
                return -1;
            }

            string lineName = ( line == DaliLine.LineA ) ? "A" : "B";
            var nextAddress = -1;

            for ( int j = startAddress; j <= 63; j++ )
            {
                var ecdKey = getConfigureKey( line, j, true );
                // Addresses without an entry, and entries that are not devices, add no rows.
                if ( configDictionary.ContainsKey( ecdKey ) )
                {
                    var ecd = configDictionary[ecdKey] as ICyvetiaDevice;

                    if ( ecd != null )
                    {
                        // The check runs before a device is added, so one block can take the table
                        // past 48 rows, and a page always holds at least the first device it
                        // reaches.
                        if ( table.Rows.Count > 48 )
                        {
                            // The device's own address is returned, so the next page begins with
                            // this device rather than after it.
                            nextAddress = ecd.Address;
                            break;
                        }

                        AddOneEcdConfiguration( table, line, ecd, lineName );
                    }
                }
            }

            // Padding rows are added even on a page without devices, so a line with no ECDs still
            // gets one page of 60 blank rows.
            while ( table.Rows.Count < 60 )
            {
                var row = table.AddRow();
                row.Cells[0].MergeRight = 3;
                row.Cells[0].AddParagraph( " " );
            }

            return nextAddress;
        }

        /// <summary>
        /// Fills one ECD group page: a header row, then a master row and a slave row for each of 32
        /// addresses, 65 rows in all. Page 1 covers addresses 0-31 and page 2 covers 32-63, since
        /// startAddress = 32 x (pageNumber - 1). Unlike ECGs, a master shows at most one group,
        /// taken from Groups[0], and its slave row uses Groups[1].
        /// </summary>
        private void AddEcdGroups( Table table, DaliLine line, int pageNumber )
        {
            //Addr, Type, G00 ~ G15
            var row = table.AddRow();
            row.Cells[0].AddParagraph( "Addr" );
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[1].AddParagraph( "Type" );
            for ( int i = 0; i < 16; i++ )
            {
                // Headers are one-based, G01 to G16, while group values are compared zero-based
                // below, so group 0 is marked under G01.
                row.Cells[i + 2].AddParagraph( string.Format( "G{0:00}", ( i + 1 ) ) );
            }

            string lineName = ( line == DaliLine.LineA ) ? "A" : "B";
            var ecds = WizardHelper.DefaultPowerSupply.GetLine( line ).Devices.ControlDevices;

            // Page 2 gives 32 x 1 = 32, so the loop runs over addresses 32 to 63.
            var startAddress = ( byte )( 32 * ( pageNumber - 1 ) );
            for ( byte i = startAddress; i < ( startAddress + 32 ); i++ )
            {
                row = table.AddRow();
                row.Cells[0].AddParagraph( string.Format( "{0}{1:00}", lineName, i ) );
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;

                if ( ecds.ContainsKey( i ) )
                {
                    var ecd = ecds[i];
                    if ( ecd is UnsupportedDevice )
                    {
                        row.Cells[1].AddParagraph( "Unsupported" );
                    }
                    else
                    {
                        row.Cells[1].AddParagraph( DeviceInfo.DeviceType.GetDeviceTypeShortNameForReport( ( DeviceInfo.DeviceType.SimpleWizardDeviceType )ecd.DeviceType ) );
                    }

                    for ( int j = 0; j < 16; j++ )
                    {
                        if ( ecd.Groups.Count > 0 )
                        {
                            // Only the first Groups entry counts for the master; Y marks the
                            // single column equal to it.
                            row.Cells[j + 2].AddParagraph( ( ecd.Groups[0] == j ) ? "Y" : "-" );
                        }
                        else
                        {
                            row.Cells[j + 2].AddParagraph( "-" );
                        }
                    }
                }
                else
                {
                    row.Cells[1].AddParagraph( "-" );
                    for ( int j = 0; j < 16; j++ )
                    {
                        row.Cells[j + 2].AddParagraph( "-" );
                    }
                }

                // Second row per address, for the slave part. It is labelled with an S suffix,
                // such as A05S, when the device supports a slave or is a multi-sensor, and with --
                // otherwise.
                row = table.AddRow();
                row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                if ( ecds.ContainsKey( i ) )
                {
                    row.Cells[0].AddParagraph( ( SimpleDeviceManager.DeviceSupportSlaveStatic( ecds[i] ) || ecds[i].DeviceType == ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI )? string.Format( "{0}{1:00}S", lineName, i ) : "--" );
                }
                else
                {
                    row.Cells[0].AddParagraph( "--" );
                }
                if ( ecds.ContainsKey( i ) )
                {
                    var ecd = ecds[i];
                    if ( SimpleDeviceManager.DeviceSupportSlaveStatic( ecd ) || ecd.DeviceType == ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI )
                    {
                        // Slave type short name in the type column; for a multi-sensor this reads
                        // the device's SlaveType as for switches.
                        row.Cells[1].AddParagraph( BaseDeviceDisplayTag.GetSlaveTypeShortName( ecd.SlaveType ) );

                        for ( int j = 0; j < 16; j++ )
                        {
                            // The slave's group is the second Groups entry; with fewer than two
                            // entries the whole row shows dashes.
                            if ( ecd.Groups.Count > 1 )
                            {
                                row.Cells[j + 2].AddParagraph( ( ecd.Groups[1] == j ) ? "Y" : "-" );
                            }
                            else
                            {
                                row.Cells[j + 2].AddParagraph( "-" );
                            }
                        }
                    }
                    else
                    {
                        row.Cells[1].AddParagraph( "-" );
                        for ( int j = 0; j < 16; j++ )
                        {
                            row.Cells[j + 2].AddParagraph( "-" );
                        }
                    }
                }
                else
                {
                    row.Cells[1].AddParagraph( "-" );
                    for ( int j = 0; j < 16; j++ )
                    {
                        row.Cells[j + 2].AddParagraph( "-" );
                    }
                }
            }
        }

        /// <summary>
        /// Adds an empty spacer row and then a 7pt legend row merged across columnSpan + 1 cells;
        /// the first AddRow result is replaced before use, which leaves that row blank.
        /// </summary>
        private void AddEcgTypeDescription( Table table, int columnSpan )
        {
            var row = table.AddRow();

            row = table.AddRow();
            row.Cells[0].MergeRight = columnSpan;
            row.Cells[0].Format.Font.Size = 7;
            row.Cells[0].Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
            row.Cells[0].AddParagraph( "Type: 0: DALI Ballast 1: DALI Emergency 2: DALI HID 3: DALI Halogen 4: DALI Incandescent 5: DALI Converter 6: LED" );
        }

        /// <summary>
        /// Fills the ECG group page with a header row and one row for each address 0-63, 65 rows in
        /// all. A gear may belong to several groups, so each of the 16 columns shows Y when Groups
        /// contains that zero-based number. Addresses without a gear show dashes.
        /// </summary>
        private void AddEcgGroups( Table table, DaliLine line )
        {
            //Addr, Type, G00 ~ G15
            var row = table.AddRow();
            row.Cells[0].AddParagraph( "Addr" );
            row.Cells[1].AddParagraph( "Type" );
            for ( int i = 0; i < 16; i++ )
            {
                row.Cells[i + 2].AddParagraph( string.Format( "G{0:00}", ( i + 1 ) ) );
            }

            string lineName = ( line == DaliLine.LineA ) ? "A" : "B";
            var ecgs = WizardHelper.DefaultPowerSupply.GetLine( line ).Devices.ControlGears;

            for ( byte i = 0; i < 64; i++ )
            {
                row = table.AddRow();
                row.Cells[0].AddParagraph( string.Format( "{0}{1:00}", lineName, i ) );

                if ( ecgs.ContainsKey( i ) )
                {
                    var ecg = ecgs[i];
                    // Numeric device type written with the invariant culture; the legend row added
                    // afterwards explains the numbers.
                    row.Cells[1].AddParagraph( ecg.DeviceType.ToString( CultureInfo.InvariantCulture ) );
                    for ( int j = 0; j < 16; j++ )
                    {
                        row.Cells[j + 2].AddParagraph( ecg.Groups.Contains( j ) ? "Y" : "-" );
                    }
                }
                else
                {
                    row.Cells[1].AddParagraph( "-" );
                    for ( int j = 0; j < 16; j++ )
                    {
                        row.Cells[j + 2].AddParagraph( "-" );
                    }
                }
            }
        }

        /// <summary>
        /// ECG scene page: for each address, the text of scenes 0, 1, 2 and 14 from the data read
        /// for the report, headed Scene 01 to 03 and Warn Scene. The data is looked up under the
        /// non-extended key, so address 12 on Line A uses A12.
        /// </summary>
        private void AddEcgScenes( Table table, DaliLine line, Dictionary<string, object> configDictionary )
        {
            //Addr, Type, Scene 1, Scene 2, Scene 3, Warn Scene
            var row = table.AddRow();
            row.Cells[0].AddParagraph( "Addr" );
            row.Cells[1].AddParagraph( "Type" );
            // Zero-based scene indices matching the header names below position for position.
            var sceneNumberRequested = new int[] { 0, 1, 2, 14 };
            var sceneName = new string[] { "Scene 01", "Scene 02", "Scene 03", "Warn Scene" };
            for ( int i = 0; i < 4; i++ )
            {
                row.Cells[i + 2].AddParagraph( sceneName[i] );
            }

            var lineName = ( line == DaliLine.LineA ) ? "A" : "B";
            var ecgs = WizardHelper.DefaultPowerSupply.GetLine( line ).Devices.ControlGears;

            for ( byte i = 0; i < 64; i++ )
            {
                row = table.AddRow();
                row.Cells[0].AddParagraph( string.Format( "{0}{1:00}", lineName, i ) );

                if ( ecgs.ContainsKey( i ) )
                {
                    var ecg = ecgs[i];
                    row.Cells[1].AddParagraph( ecg.DeviceType.ToString( CultureInfo.InvariantCulture ) );

                    string ecgKey = getConfigureKey( line, i, false );
                    // The as cast yields null when the stored read result is null or not ballast
                    // data, and then the scene cells stay empty.
                    var ecgConfig = configDictionary[ecgKey] as BallastData;
                    if ( ecgConfig != null )
                    {
                        for ( int j = 0; j < 4; j++ )
                        {
                            row.Cells[j + 2].AddParagraph( ecgConfig.Scenes[sceneNumberRequested[j]].Text );
                        }
                    }
                }
                else
                {
                    row.Cells[1].AddParagraph( "-" );
                    for ( int j = 0; j < 4; j++ )
                    {
                        row.Cells[j + 2].AddParagraph( "-" );
                    }
                }
            }
        }

        /// <summary>
        /// ECG configuration page: for each address, the maximum, minimum and power-on levels plus
        /// the short fade time and fade rate texts from the report's read data. Addresses without a
        /// gear get dashes in all five value columns.
        /// </summary>
        private void AddEcgConfiguration( Table table, DaliLine line, Dictionary<string, object> configDictionary )
        {
            //Addr, Type, Max Level, Min Level, Power On, Fade Time, Fade Rate
            var row = table.AddRow();
            row.Cells[0].AddParagraph( "Addr" );
            row.Cells[1].AddParagraph( "Type" );
            row.Cells[2].AddParagraph( "Max Level" );
            row.Cells[3].AddParagraph( "Min Level" );
            row.Cells[4].AddParagraph( "Power On" );
            row.Cells[5].AddParagraph( "Fade Time" );
            row.Cells[6].AddParagraph( "Fade Rate" );

            var lineName = ( line == DaliLine.LineA ) ? "A" : "B";
            var ecgs = WizardHelper.DefaultPowerSupply.GetLine( line ).Devices.ControlGears;

            for ( byte i = 0; i < 64; i++ )
            {
                row = table.AddRow();
                row.Cells[0].AddParagraph( string.Format( "{0}{1:00}", lineName, i ) );

                if ( ecgs.ContainsKey( i ) )
                {
                    var ecg = ecgs[i];
                    row.Cells[1].AddParagraph( ecg.DeviceType.ToString( CultureInfo.InvariantCulture ) );

                    string ecgKey = getConfigureKey( line, i, false );
                    // Same non-extended key as the scene page; a missing or non-ballast result
                    // leaves the value cells blank.
                    var ecgConfig = configDictionary[ecgKey] as BallastData;
                    if ( ecgConfig != null )
                    {
                        row.Cells[2].AddParagraph( ecgConfig.Maximum.Text );
                        row.Cells[3].AddParagraph( ecgConfig.Minimum.Text );
                        row.Cells[4].AddParagraph( ecgConfig.PowerOnLevel.Text );
                        row.Cells[5].AddParagraph( ecgConfig.FadeTimeTextShort );
                        row.Cells[6].AddParagraph( ecgConfig.FadeRateTextShort );
                    }
                }
                else
                {
                    row.Cells[1].AddParagraph( "-" );
                    for ( int j = 0; j < 5; j++ )
                    {
                        row.Cells[j + 2].AddParagraph( "-" );
                    }
                }
            }
        }

        /// <summary>
        /// Draws one page at fixed positions: a renderer is prepared for the page's MigraDoc
        /// document, then each object is rendered 1.9cm from the left with 17cm width, the title at
        /// 2.0cm from the top, the page title at 3.3cm, the content at 3.9cm and the footer at
        /// 28.0cm. Sign pages get the acknowledgement text plus signature lines and labels drawn
        /// straight on the graphics; other pages get the table and initial lines near the bottom.
        /// The optional frame is drawn last.
        /// </summary>
        private void RenderPage( Document doc, XGraphics gfx, Paragraph titlePara, Paragraph pageTitlePara, bool isForSignPage, Table contentTable, Paragraph contentPara, Paragraph footerPara, bool drawFrame )
        {
            DocumentRenderer docRenderer = new DocumentRenderer( doc );
            // PrepareDocument runs before any RenderObject call on this renderer.
            docRenderer.PrepareDocument();
            docRenderer.RenderObject( gfx, XUnit.FromCentimeter( 1.9 ), XUnit.FromCentimeter( 2.0 ), "17cm", titlePara );
            if ( pageTitlePara != null )
            {
                docRenderer.RenderObject( gfx, XUnit.FromCentimeter( 1.9 ), XUnit.FromCentimeter( 3.3 ), "17cm", pageTitlePara );
            }
            if ( isForSignPage )
            {
                docRenderer.RenderObject( gfx, XUnit.FromCentimeter( 1.9 ), XUnit.FromCentimeter( 3.9 ), "17cm", contentPara );

                // The directly drawn labels use WinAnsi encoding and XGraphics coordinates, not
                // the centimetre positions used for the rendered objects.
                var pdfOption = new XPdfFontOptions( PdfFontEncoding.WinAnsi );
                var tnrFont = new XFont( "Times New Roman", 11.0, XFontStyle.Regular, pdfOption );

                gfx.DrawLine( XPens.Black, 60, 230, 240, 230 );
                gfx.DrawString( "Customer Name: ", tnrFont, XBrushes.Black, 60, 240 );
                gfx.DrawString( "Date: ", tnrFont, XBrushes.Black, 60, 260 );

                gfx.DrawLine( XPens.Black, 350, 230, 530, 230 );
                gfx.DrawString( "Installer Name: ", tnrFont, XBrushes.Black, 350, 240 );
                gfx.DrawString( "Date: ", tnrFont, XBrushes.Black, 350, 260 );
            }
            else
            {
                docRenderer.RenderObject( gfx, XUnit.FromCentimeter( 1.9 ), XUnit.FromCentimeter( 3.9 ), "17cm", contentTable );

                var pdfOption = new XPdfFontOptions( PdfFontEncoding.WinAnsi );
                var tnrFont = new XFont( "Times New Roman", 10.0, XFontStyle.Regular, pdfOption );

                // Customer and installer initial lines with their labels, drawn on every content
                // page.
                gfx.DrawLine( XPens.Black, 60, 760, 240, 760 );
                gfx.DrawString( "Customer Initial", tnrFont, XBrushes.Black, 110, 770 );

                gfx.DrawLine( XPens.Black, 350, 760, 530, 760 );
                gfx.DrawString( "Installer Initial", tnrFont, XBrushes.Black, 400, 770 );
            }
            docRenderer.RenderObject( gfx, XUnit.FromCentimeter( 1.9 ), XUnit.FromCentimeter( 28.0 ), "17cm", footerPara );
            if( drawFrame )
            {
                var pen = new XPen(XColors.Black, 1.0);
                // Outline rectangle at 50, 110, sized 490 by 680, around the page content.
                gfx.DrawRectangle( pen, 50, 110, 490, 680 );
            }
        }

        /// <summary>
        /// Builds the report dictionary key for a device: the line letter, the decimal address and,
        /// for ECDs, a trailing e. Line A address 12 gives A12 for an ECG and A12e for an ECD, so a
        /// gear and a device at the same address do not collide. Writers and readers of the
        /// dictionary must pass the same extended flag for the same kind of device.
        /// </summary>
        private string getConfigureKey( DaliLine line, int address, bool extended )
        {
            string key = ( line == DaliLine.LineA ? "A" : "B" );
            key += address;
            if ( extended )
                key += 'e';
            return key;
        }

        /// <summary>
        /// Reads the configuration of every device on one line into the dictionary, ECGs first,
        /// then ECDs. Before each read it sets the progress target to the current percentage plus
        /// progressPerDevice, for example 41 + 13 = 54. Unsupported ECDs are not read; a
        /// placeholder copying their address, type and line is stored instead. Dictionary.Add
        /// throws on a key already present, so each line is read only once per dictionary.
        /// </summary>
        private void ReadAllConfiguration( IDictionary<string, object> dictionary, DaliLine line, int progressPerDevice )
        {
            var ecgs = WizardHelper.DefaultPowerSupply.GetLine( line ).Devices.ControlGears;
            var ecds = WizardHelper.DefaultPowerSupply.GetLine( line ).Devices.ControlDevices;
            foreach ( var device in ecgs.Values )
            {
                Result.CurrentProgressStatus.StartProgressing( "Reading ECG " + ( line == DaliLine.LineA ? "A" : "B" ) + device.Address + " configuration ..", Result.CurrentProgressStatus.PercentCompleted + progressPerDevice, 0 );
                // The report passes false here, whereas the panel reads in this class pass true.
                var config = _Manager.ReadControlGearSimple( device, false );
                string key = getConfigureKey( line, device.Address, false );
                dictionary.Add( key, config );
            }

            foreach ( var device in ecds.Values )
            {
                if ( device is UnsupportedDevice )
                {
                    var unsupported = ObjectComposer.DefaultInstance.Get<IUnsupportedDevice>();
                    // If composition gives no placeholder, the unsupported device has no
                    // dictionary entry, and the ECD configuration pages skip its address.
                    if ( unsupported != null )
                    {
                        unsupported.Address = device.Address;
                        unsupported.DeviceType = device.DeviceType;
                        unsupported.Line = device.Line;
                        string key = getConfigureKey( line, unsupported.Address, true );
                        dictionary.Add( key, unsupported );
                    }
                }
                else
                {
                    Result.CurrentProgressStatus.StartProgressing( "Reading ECD " + ( line == DaliLine.LineA ? "A" : "B" ) + device.Address + " configuration ..", Result.CurrentProgressStatus.PercentCompleted + progressPerDevice, 0 );
                    // A fresh device object receives the read data. It starts from the scanned
                    // device's revision, GTIN, type and slave type, and is marked extended and master.
                    ICyvetiaDevice readData = _Manager.CreateEnhancedDevice( ( byte )device.Address, ( byte )device.Line, ( byte )device.DeviceType, false );
                    readData.FirmwareRevision = device.FirmwareRevision;
                    readData.Gtin = device.Gtin;
                    readData.IsExtended = true;
                    readData.IsMaster = true;
                    readData.SlaveType = device.SlaveType;
                    // Type-specific read into the new object; device types not listed here are
                    // stored without a read.
                    switch ( readData.DeviceType )
                    {
                        case ( byte )DeviceType.SimpleWizardDeviceType.SWITCH:
                            // The master side is read with index 0. A slave-capable switch then
                            // gets a second, non-master object that takes the master's slave type
                            // and firmware revision and is read with index 1.
                            _Manager.ReadSwitchSimple( readData, false, 0 );
                            if ( SimpleDeviceManager.DeviceSupportSlaveStatic( readData ) )
                            {
                                var switchData = readData as ICyvetiaSwitch;
                                if ( switchData != null )
                                {
                                    switchData.SwitchSlave = _Manager.CreateEnhancedDevice( ( byte )device.Address, ( byte )device.Line, ( byte )device.DeviceType, false ) as ICyvetiaSwitch;
                                    if ( switchData.SwitchSlave != null )
                                    {
                                        switchData.SwitchSlave.IsExtended = true;
                                        switchData.SwitchSlave.IsMaster = false;
                                        switchData.SwitchSlave.SlaveType = switchData.SlaveType;
                                        switchData.SwitchSlave.FirmwareRevision = switchData.FirmwareRevision;
                                        _Manager.ReadSwitchSimple( switchData.SwitchSlave, false, 1 );
                                    }
                                }
                            }
                            break;

                        // A multi-sensor's sensor part is read first, then its embedded switch.
                        // That switch object is created with the switch type and then given the
                        // multi-sensor type before being read with index 0.
                        case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI:
                            {
                                var sensorData = readData as ICyvetiaSensor;
                                if ( sensorData != null )
                                {
                                    _Manager.ReadSensorSimple( readData, false );

                                    sensorData.SwitchDevice = _Manager.CreateEnhancedDevice( ( byte )device.Address, ( byte )device.Line, ( byte )DeviceType.SimpleWizardDeviceType.SWITCH, false ) as ICyvetiaSwitch;
                                    if ( sensorData.SwitchDevice != null )
                                    {
                                        sensorData.SwitchDevice.IsExtended = true;
                                        sensorData.SwitchDevice.IsMaster = false;
                                        sensorData.SwitchDevice.FirmwareRevision = sensorData.FirmwareRevision;
                                        sensorData.SwitchDevice.DeviceType = ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI;
                                        _Manager.ReadSwitchSimple( sensorData.SwitchDevice, false, 0 );
                                    }
                                }
                            }
                            break;

                        case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_595:
                        case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_595_1P0_4P5_MTR:
                            _Manager.ReadSensorSimple( readData, false );
                            break;
                    }
                    // Stored under the extended key, which AddEcdConfiguration looks up when
                    // building the configuration pages.
                    string key = getConfigureKey( line, readData.Address, true );
                    dictionary.Add( key, readData );
                }
            }
        }

        /// <summary>
        /// Builds and saves the PDF report on a background task. The order of steps matters: every
        /// device's configuration is read once into configDictionary, each line's ECD configuration
        /// pages are counted, the page list is laid out, and only then are pages rendered, so each
        /// footer can show its position out of the total. Progress runs up to about 80 while
        /// reading and from 80 towards 95 while rendering.
        /// </summary>
        private void DoReport()
        {
            bool reportGenerated = false;
            try
            {
                IsWorking = true;

                // Closes any open configuration panel before the report starts reading the bus.
                ActiveConfiguration = null;

                // Counts devices of both kinds on both lines; the total stops an empty report and
                // sets each device's share of the reading progress.
                int deviceCount = 0;
                deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineA ).Devices.ControlGears.Count;
                deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineA ).Devices.ControlDevices.Count;
                deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineB ).Devices.ControlGears.Count;
                deviceCount += WizardHelper.DefaultPowerSupply.GetLine( DaliLine.LineB ).Devices.ControlDevices.Count;
                if ( deviceCount == 0 )
                {
                    WizardHelper.ShowMessageBoxSimpleWizard( "Report", MessageBoxButton.OK, "No device found to generate the report." );
                    return;
                }

                Result.CurrentProgressStatus.TaskTitle = "Generating Report";
                Result.CurrentProgressStatus.StartProgressing( "Please wait..", 1, 0 );

                var now = DateTime.Now;
                var ver = Assembly.GetEntryAssembly().GetName().Version;
                // Entry assembly version formatted as Major.Minor.Build.Revision for the footers.
                var verString = String.Format( "{0}.{1}.{2}.{3}", ver.Major, ver.Minor, ver.Build, ver.Revision );

                var doc = new PdfDocument();
                // Splits 80 percent over the devices. With 6 devices this is 13.33, cast to 13
                // when passed below, so the reading steps add up to 78 rather than 80.
                float progressPerDevice = 80f / deviceCount;

                var configDictionary = new Dictionary<string, object>();
                // Line A then Line B go into one dictionary; keys carry the line letter, so the
                // two lines never clash.
                ReadAllConfiguration( configDictionary, DaliLine.LineA, ( int )progressPerDevice );
                ReadAllConfiguration( configDictionary, DaliLine.LineB, ( int )progressPerDevice );

                var ecdPageCountForLineA = 0;
                var ecdPageCountForLineB = 0;
                var nextEcdAddress = 0;
                // Dry run of the ECD configuration pagination for Line A, done only to count
                // pages. The footer shows "page/total", so the total must be known before any real
                // page is rendered. The count lands in ecdPageCountForLineA, which sizes the Line
                // A ECD configuration pages below.
                while ( nextEcdAddress >= 0 )
                {
                    // Each pass uses a throwaway table with the same four 4.25cm columns.
                    // AddEcdConfiguration returns the next start address or -1, and the loop runs
                    // at least once, so a line with no ECDs still counts one page.
                    var tempDocForCounting = new Document();
                    var tempSectionForCounting = tempDocForCounting.AddSection();
                    var tempTableForCounting = tempSectionForCounting.AddTable();
                    for ( int i = 0; i < 4; i++ )
                    {
                        Column column = tempTableForCounting.AddColumn( "4.25cm" );
                        column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    }
                    nextEcdAddress = AddEcdConfiguration( tempTableForCounting, DaliLine.LineA, nextEcdAddress, configDictionary );
                    ecdPageCountForLineA++;
                }

                nextEcdAddress = 0;
                // Same dry run for Line B. Its count, ecdPageCountForLineB, sizes the Line B ECD
                // configuration pages below.
                while ( nextEcdAddress >= 0 )
                {
                    var tempDocForCounting = new Document();
                    var tempSectionForCounting = tempDocForCounting.AddSection();
                    Table tempTableForCounting = tempSectionForCounting.AddTable();
                    for ( int i = 0; i < 4; i++ )
                    {
                        Column column = tempTableForCounting.AddColumn( "4.25cm" );
                        column.Format.Alignment = MigraDoc.DocumentObjectModel.ParagraphAlignment.Left;
                    }
                    nextEcdAddress = AddEcdConfiguration( tempTableForCounting, DaliLine.LineB, nextEcdAddress, configDictionary );
                    ecdPageCountForLineB++;
                }

                // Five fixed pages per line (ECG groups, scenes and configurations, and two ECD
                // group pages), plus each line's ECD configuration pages, plus the sign page. With
                // one ECD configuration page per line this is 5 + 1 + 5 + 1 + 1 = 13.
                var pageInfoArray = new ReportPageInfo[5 + ecdPageCountForLineA + 5 + ecdPageCountForLineB + 1];
                var pageIndex = 0;

                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcgGroup, 1, "Line A ECG Groups", DaliLine.LineA );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcgScene, 1, "Line A ECG Scenes", DaliLine.LineA );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcgConfiguration, 1, "Line A ECG Configurations", DaliLine.LineA );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcdGroup, 1, "Line A ECD Groups (00-31)", DaliLine.LineA );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcdGroup, 2, "Line A ECD Groups (32-63)", DaliLine.LineA );
                for ( int i = 0; i < ecdPageCountForLineA; i++ )
                {
                    pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcdConfiguration, ( i + 1 ), "Line A ECD Configurations", DaliLine.LineA );
                }

                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcgGroup, 1, "Line B ECG Groups", DaliLine.LineB );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcgScene, 1, "Line B ECG Scenes", DaliLine.LineB );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcgConfiguration, 1, "Line B ECG Configurations", DaliLine.LineB );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcdGroup, 1, "Line B ECD Groups (00-31)", DaliLine.LineB );
                pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcdGroup, 2, "Line B ECD Groups (32-63)", DaliLine.LineB );
                for ( int i = 0; i < ecdPageCountForLineB; i++ )
                {
                    pageInfoArray[pageIndex++] = new ReportPageInfo( ReportType.EcdConfiguration, ( i + 1 ), "Line B ECD Configurations", DaliLine.LineB );
                }
                // The sign page is last; the render loop recognises it by index rather than by
                // Type and does not read its line.
                pageInfoArray[pageIndex] = new ReportPageInfo( ReportType.SignPage, 1, "", ( DaliLine )99 );

                // Start address of the next ECD configuration page for each line, carried from
                // page to page as in the dry run, so the real pages split at the same addresses as
                // counted.
                var nextEcdAddressForLineA = 0;
                var nextEcdAddressForLineB = 0;
                for ( int pageInfoIndex = 0; pageInfoIndex < pageInfoArray.Length; pageInfoIndex++ )
                {
                    var pageInfo = pageInfoArray[pageInfoIndex];
                    // Each page gets a new MigraDoc document and section, so objects from earlier
                    // pages never carry over.
                    var page = doc.AddPage();
                    var gfx = XGraphics.FromPdfPage( page );
                    var report = new Document();
                    var section = report.AddSection();
                    var titlePara = AddTitle( section );
                    // Page position as index + 1 over the total, for example 4/13, plus the report
                    // time.
                    var footerPara = AddFooter( section, ( pageInfoIndex + 1 ) + "/" + pageInfoArray.Length,
                        now.ToString( "dd/MM/yyyy HH:mm:ss" ), verString );
                    // Every index but the last is a content page; the last one is the sign page.
                    if ( pageInfoIndex != ( pageInfoArray.Length - 1 ) )
                    {
                        var pageTitlePara = AddPageTitle( section, pageInfo.PageTitle );
                        Table contentTable;
                        if ( pageInfo.Type != ReportType.EcdConfiguration )
                        {
                            // Every page kind except ECD configuration builds its whole content in
                            // this single call.
                            contentTable = AddContentExcludingEcdConfiguration( section, pageInfo.Type,
                                pageInfo.Line, pageInfo.PageNumberForType, configDictionary );
                        }
                        else
                        {
                            // Each line's ECD configuration pages continue from where that line's
                            // previous page stopped.
                            if ( pageInfo.Line == DaliLine.LineA )
                            {
                                nextEcdAddressForLineA = AddContentForEcdConfiguration( section, pageInfo.Line,
                                    nextEcdAddressForLineA, configDictionary, out contentTable );
                            }
                            else
                            {
                                nextEcdAddressForLineB = AddContentForEcdConfiguration( section, pageInfo.Line,
                                    nextEcdAddressForLineB, configDictionary, out contentTable );
                            }
                        }
                        // The frame is drawn on every content page except ECD configuration pages,
                        // whose table has its own borders.
                        RenderPage( report, gfx, titlePara, pageTitlePara, false, contentTable, null, footerPara, ( pageInfo.Type != ReportType.EcdConfiguration ) );
                    }
                    else
                    {
                        var contentPara = AddSignPara( section );
                        RenderPage( report, gfx, titlePara, null, true, null, contentPara, footerPara, true );
                    }
                    // Rendering progress runs from 80 towards 95; page index 7 of 14 gives 80 +
                    // (int)7.5 = 87.
                    Result.CurrentProgressStatus.StartProgressing( "Rendering Page " + ( pageInfoIndex + 1 ) + "/" + pageInfoArray.Length + " ..", 80 + ( int )( pageInfoIndex * 15f / pageInfoArray.Length ), 0 );
                }

                // Only a random owner password is set; printing is permitted, while editing,
                // extraction, annotation, form filling and assembly are turned off.
                doc.SecuritySettings.OwnerPassword = Guid.NewGuid().ToString();
                doc.SecuritySettings.PermitAccessibilityExtractContent = false;
                doc.SecuritySettings.PermitAnnotations = false;
                doc.SecuritySettings.PermitAssembleDocument = false;
                doc.SecuritySettings.PermitExtractContent = false;
                doc.SecuritySettings.PermitFormsFill = false;
                doc.SecuritySettings.PermitModifyDocument = false;
                doc.SecuritySettings.PermitPrint = true;
                doc.SecuritySettings.PermitFullQualityPrint = true;

                // Timestamped file name; as a relative path it is saved in the process's current
                // directory.
                var fileName = "SimpleWizard-Report-" + now.ToString( "yyyy-MM-dd-HH-mm-ss" ) + ".pdf";
                doc.Save( fileName );
                reportGenerated = true;
                // Opens the file through the shell. reportGenerated is already set here, so if
                // opening fails the error message appears but the status still reports the report
                // as generated.
                Process.Start( new ProcessStartInfo( fileName ) { UseShellExecute = true } );
            }
            catch ( Exception ex )
            {
                // Any exception from reading, rendering, saving or opening ends here; the message
                // shows only the exception's text.
                WizardHelper.ShowMessageBoxSimpleWizard( "Error", MessageBoxButton.OK, "Failed to generate report. Please try again later. Error:\n" + ex.Message );
            }
            finally
            {
                // Runs even after an error or the "no device" return, so the progress UI is always
                // closed and IsWorking is always reset; only a saved report counts as generated.
                if ( reportGenerated )
                {
                    Result.CurrentProgressStatus.Complete( "Report generated", ActionStatus.Successful );
                }
                else
                {
                    Result.CurrentProgressStatus.Complete( "Report not generated", ActionStatus.Failure );
                }

                IsWorking = false;
            }

        }

        /// <summary>
        /// Runs DoReport on a pool thread, then refreshes the device lists on the GUI thread once
        /// it ends, whether it saved a report, returned early or failed.
        /// </summary>
        private void GenerateReport( object param )
        {
            var task = Task.Factory.StartNew( DoReport );

            task.ContinueWith( (continuation) => UpdateDevicesOnGuiThread() );
        }

        /// <summary>
        /// Show the configuration section according to the device
        /// </summary>
        /// <param name="param"></param>
        private void ShowConfiguration( object param )
        {
            // Routing: unsupported devices and unknown ECD types get a warning and close the
            // panel; ECDs (IsExtended) open the switch or sensor panel by device type; anything
            // else opens the control gear panel. A multi-sensor's slave tag stands for its
            // embedded switch and opens the switch panel. Opening a panel starts a background read
            // that fills it. A tag whose Device is null leaves the current panel as it is.
            var deviceTag = param as IDeviceDisplayTag;

            if ( deviceTag != null )
            {
                if ( deviceTag.Device != null )
                {
                    if ( deviceTag.Device is UnsupportedDevice )
                    {
                        MessageServiceHelper.DefaultService.ShowWarning( "Sorry, this device can not be configured." );
                        ActiveConfiguration = null;
                        return;
                    }
                    if ( deviceTag.Device.IsExtended )
                    {
                        switch ( deviceTag.Device.DeviceType )
                        {
                            case ( byte )DeviceType.SimpleWizardDeviceType.SWITCH:
                                // The edited device is set before ReadSwitch runs, because
                                // ReadSwitch reads the device from the panel.
                                _SwitchConfiguration.EditedDeviceDisplay = deviceTag;
                                ActiveConfiguration = _SwitchConfiguration;

                                ReadSwitch();
                                break;

                            case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI:
                                if ( deviceTag.IsSlave )
                                {
                                    _SwitchConfiguration.EditedDeviceDisplay = deviceTag;
                                    ActiveConfiguration = _SwitchConfiguration;

                                    ReadSwitch();
                                }
                                else
                                {
                                    _SensorConfiguration.EditedDeviceDisplay = deviceTag;
                                    ActiveConfiguration = _SensorConfiguration;

                                    ReadSensor();
                                }
                                break;

                            case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_595:
                            case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_595_1P0_4P5_MTR:
                                _SensorConfiguration.EditedDeviceDisplay = deviceTag;
                                ActiveConfiguration = _SensorConfiguration;

                                ReadSensor();
                                break;

                            default:
                                MessageServiceHelper.DefaultService.ShowWarning( "Sorry, this device can not be configured." );
                                ActiveConfiguration = null;
                                break;
                        }
                    }
                    else
                    {
                        // Non-extended devices are control gears; ReadControlGear then loads their
                        // ballast data into this panel.
                        _ControlGearConfiguration.EditedDeviceDisplay = deviceTag;
                        ActiveConfiguration = _ControlGearConfiguration;

                        ReadControlGear();
                    }
                }
            }
            else
            {
                ActiveConfiguration = null;
            }
        }

        /// <summary>
        /// Runs UpdateDevicesAll on the main window's dispatcher and blocks until it finishes;
        /// background tasks use it to rebuild the bound device collections. The cast to
        /// MethodInvoker gives the lambda a delegate type that Invoke accepts.
        /// </summary>
        private void UpdateDevicesOnGuiThread()
        {
            var win = ( Window )ViewModelFactory.DefaultInstance.MainView;

            win.Dispatcher.Invoke( ( System.Windows.Forms.MethodInvoker )( () => UpdateDevicesAll() ) );
        }

        /// <summary>
        /// Fetches the selected line's ECDs (true) and ECGs (false) from the manager and rebuilds
        /// all lists and groups from them.
        /// </summary>
        private void UpdateDevicesAll()
        {
            var allControlDevicesOnLine = _Manager.GetAllDevices( _SelectedLine, true );
            var allControlGearsOnLine = _Manager.GetAllDevices( _SelectedLine, false );

            UpdateDevices( allControlDevicesOnLine, allControlGearsOnLine );
        }

        /// <summary>
        /// Rebuilds the display: group tags first, then ECD tags with each slave tag inserted right
        /// after the master with the same address, then ECG tags. Both lists are assigned as new
        /// collections and then sorted into groups. Example: masters at 3 and 7, with a slave at 7,
        /// give the order 3, 7, 7 slave.
        /// </summary>
        public void UpdateDevices( IList<ICyvetiaDevice> controlDevices, IList<ICyvetiaDevice> controlGears )
        {
            // Must run before SplitIntoGroup, which looks up groups through the handlers created
            // here.
            InitialiseGroups();

            var deviceTags = controlDevices.Select( GenerateDisplayTag ).ToList();

            var slaveTags = controlDevices.Select( GenerateDisplayTagForSlaveIfSupported ).Where( ( e ) => ( e != null ) ).ToList();

            foreach ( var slaveTag in slaveTags )
            {
                int i = 0;
                for ( ; i < deviceTags.Count; i++ )
                {
                    // Linear search for the first tag whose address matches the slave's; the slave
                    // is inserted right after it.
                    if ( deviceTags[i].Device.Address == slaveTag.Device.Address )
                        break;
                }
                deviceTags.Insert( i + 1, slaveTag );
            }

            ControlDevices = new AsyncObservableCollection<IDeviceDisplayTag>( deviceTags );
            SplitIntoGroup( ControlDevices );

            var deviceTagsForCg = controlGears.Select( GenerateDisplayTag ).ToList();
            
            ControlGears = new AsyncObservableCollection<IDeviceDisplayTag>( deviceTagsForCg );
            SplitIntoGroup( ControlGears );

            // Points the control gear drag handler at the new collection, so drops land in the
            // list on screen.
            ControlGearsHandler.Source = ControlGears;
            ControlGearsHandler.DropDestination = ControlGears;
        }

        /// <summary>
        /// Initialise the group assignment list
        /// </summary>
        private void InitialiseGroups()
        {
            // Creates 16 group tags with ids 0 to 15, each with one drag handler whose source and
            // drop target are that group, so a handler's index equals its group id. Every call
            // discards the previous groups together with their memberships.
            var groups = new List<IGroupDisplayTag>();
            var handlers = new List<IDragDropViewModel>();

            for ( int i = 0; i < 16; i++ )
            {
                var group = ObjectComposer.DefaultInstance.Get<IGroupDisplayTag>();

                group.GroupId = i;
                var handler = ObjectComposer.DefaultInstance.Get<IDragDropViewModel>();
                handler.Source = group;
                handler.DropDestination = group;

                handler.OnStartDrag = OnStartDrag;
                handler.OnDragOver = OnDragOver;
                handler.OnDrop = OnDrop;

                groups.Add( group );
                handlers.Add( handler );
            }

            Groups = groups;
            DragDropHandlers = handlers;
        }

        /// <summary>
        /// Split the devices into different group by Group property
        /// </summary>
        /// <param name="deviceDisplayTags"></param>
        private void SplitIntoGroup( IEnumerable<IDeviceDisplayTag> deviceDisplayTags )
        {
            // Masters are filed by Groups[0] and slaves by Groups[1]. A missing entry or -1 sets
            // GroupAddress 0; a number below the handler count, 16 after InitialiseGroups, adds
            // the tag to that group locally without any bus command; any larger number is kept as
            // the tag's GroupAddress. Unsupported devices are skipped.
            foreach ( var deviceTag in deviceDisplayTags )
            {
                if ( deviceTag.Device is UnsupportedDevice )
                {
                    // Unsupported Device
                    continue;
                }

                if ( !deviceTag.IsSlave )
                {
                    if ( deviceTag.Device.Groups.Count > 0 )
                    {
                        int groupNumberForMaster = deviceTag.Device.Groups[0];
                        if ( groupNumberForMaster == -1 )
                        {
                            deviceTag.GroupAddress = 0;
                        }
                        else if ( groupNumberForMaster < _DragDropHandlers.Count )
                        {
                            var group = _DragDropHandlers[groupNumberForMaster].Source as IGroupDisplayTag;
                            if ( group != null )
                            {
                                // Add to group
                                AddDeviceToGroup( deviceTag, group, false );
                            }
                        }
                        else
                        {
                            deviceTag.GroupAddress = groupNumberForMaster;
                        }
                    }
                    else
                    {
                        deviceTag.GroupAddress = 0;
                    }
                }
                else
                {
                    if ( deviceTag.Device.Groups.Count > 1 )
                    {
                        int groupNumberForSlave = deviceTag.Device.Groups[1];
                        if ( groupNumberForSlave == -1 )
                        {
                            deviceTag.GroupAddress = 0;
                        }
                        else if ( groupNumberForSlave < _DragDropHandlers.Count )
                        {
                            var group = _DragDropHandlers[groupNumberForSlave].Source as IGroupDisplayTag;
                            if ( group != null )
                            {
                                // Add to group
                                AddDeviceToGroup( deviceTag, group, false );
                            }
                        }
                        else
                        {
                            deviceTag.GroupAddress = groupNumberForSlave;
                        }
                    }
                    else
                    {
                        deviceTag.GroupAddress = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a master tag and picks its icon. Unsupported devices get the unknown icon and
        /// are marked used, which blocks dragging them. ECDs get an icon by type, with a disabled
        /// variant for sensors when the manager reports the sensor part disabled, and non-extended
        /// devices get the ECG icon.
        /// </summary>
        protected IDeviceDisplayTag GenerateDisplayTag( ICyvetiaDevice device )
        {
            IDeviceDisplayTag displayTag = new BaseDeviceDisplayTag( device );
            displayTag.IsSlave = false;

            if ( device is UnsupportedDevice )
            {
                displayTag.Icon = "/SimpleWizard.Presentations;Component/images/ecd_unknown.png";
                displayTag.IsUsed = true;
            }
            else
            {
                if ( device.IsExtended )
                {
                    switch ( device.DeviceType )
                    {
                        case ( byte )DeviceType.SimpleWizardDeviceType.SWITCH:
                            displayTag.Icon = "/SimpleWizard.Presentations;Component/images/ecd_switch.png";
                            break;

                        case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI:
                            displayTag.Icon = SimpleDeviceManager.DeviceIsSensorAndSensorDisabled( device ) ? "/SimpleWizard.Presentations;Component/images/sensor_multi_disabled.png" : "/SimpleWizard.Presentations;Component/images/sensor_multi.png";
                            break;

                        case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_595:
                            displayTag.Icon = SimpleDeviceManager.DeviceIsSensorAndSensorDisabled( device ) ? "/SimpleWizard.Presentations;Component/images/sensor_pir_disabled.png" : "/SimpleWizard.Presentations;Component/images/sensor_pir.png";
                            break;

                        case ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_595_1P0_4P5_MTR:
                            displayTag.Icon = SimpleDeviceManager.DeviceIsSensorAndSensorDisabled( device ) ? "/SimpleWizard.Presentations;Component/images/sensor_pe_disabled.png" : "/SimpleWizard.Presentations;Component/images/sensor_pe.png";
                            break;

                        default:
                            displayTag.Icon = "/SimpleWizard.Presentations;Component/images/ecd_unknown.png";
                            break;
                    }
                }
                else
                {
                    displayTag.Icon = "/SimpleWizard.Presentations;Component/images/ecg.png";
                }
            }
            return displayTag;
        }

        /// <summary>
        /// Returns a slave tag for a device with a slave part, otherwise null, which UpdateDevices
        /// filters out. Slave-capable devices get an icon by slave type. A multi-sensor always gets
        /// a slave tag standing for its embedded switch, replacing any tag built by the first
        /// branch.
        /// </summary>
        protected IDeviceDisplayTag GenerateDisplayTagForSlaveIfSupported( ICyvetiaDevice device )
        {
            IDeviceDisplayTag displayTag = null;
            
            if ( _Manager.DeviceSupportSlave( device ) )
            {
                displayTag = new BaseDeviceDisplayTag( device );
                displayTag.IsSlave = true;

                switch ( device.SlaveType )
                {
                    case SwitchSlaveType.SingleRocker:
                        displayTag.Icon = "/SimpleWizard.Presentations;Component/images/slave_single.png";
                        break;

                    case SwitchSlaveType.DualRocker:
                        displayTag.Icon = "/SimpleWizard.Presentations;Component/images/slave_dual.png";
                        break;

                    case SwitchSlaveType.Rotary:
                        displayTag.Icon = "/SimpleWizard.Presentations;Component/images/slave_rotary.png";
                        break;

                    case SwitchSlaveType.AudioSpeaker:
                        displayTag.Icon = "/SimpleWizard.Presentations;Component/images/slave_speaker.png";
                        break;

                    case SwitchSlaveType.Disabled:
                        displayTag.Icon = "/SimpleWizard.Presentations;Component/images/slave_disabled.png";
                        break;

                    default:
                        displayTag.Icon = "/SimpleWizard.Presentations;Component/images/ecd_slave.png";
                        break;
                }
            }

            if ( device.DeviceType == ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI )
            {
                displayTag = new BaseDeviceDisplayTag( device );
                displayTag.IsSlave = true;
                displayTag.Icon = "/SimpleWizard.Presentations;Component/images/sensor_switch.png";
            }

            return displayTag;
        }

        /// <summary>
        /// Refreshes the lists asynchronously: a pool task dispatches UpdateDevicesAll to the GUI
        /// thread.
        /// </summary>
        public void Scan()
        {
            // Simple UI notification for the moment
            Task.Factory.StartNew( UpdateDevicesOnGuiThread );
        }

        protected override void DoActivate()
        {
            base.DoActivate();

            // Re-evaluates CanReport, so the report command reflects the current device count each
            // time the step is activated.
            CommandHelper.RaiseCanExecuteChanged( _reportCommand );
        }

        /// <summary>
        /// Sets up the step before it is shown. The control gear handler is created first because
        /// UpdateDevices, reached through the line switch and Scan, writes to it. If Line A is
        /// selected but empty while Line B has devices, the view switches to Line B. Any open
        /// configuration panel is closed.
        /// </summary>
        protected override void DoPreActivate()
        {
            base.DoPreActivate();

            ControlGearsHandler = ObjectComposer.DefaultInstance.Get<IDragDropViewModel>();
            ControlGearsHandler.Source = ControlGears;
            ControlGearsHandler.DropDestination = ControlGears;

            ControlGearsHandler.OnStartDrag = OnStartDragFromList;
            ControlGearsHandler.OnDragOver = OnDragOver;
            ControlGearsHandler.OnDrop = OnDropToControlGears;

            RaisePropertyChanged( () => CanSwitchToLineA );
            RaisePropertyChanged( () => CanSwitchToLineB );

            if ( LineASelected && IsLineEmpty( DaliLine.LineA ) && !IsLineEmpty( DaliLine.LineB ) )
            {
                LineASelected = false;
            }

            Scan();
            _LastUpdateTime = DateTime.Now;

            ActiveConfiguration = null;
        }

        /// <summary>
        /// With sendDaliCommand false, only the tag is recorded in the group, as SplitIntoGroup
        /// does while rebuilding. With true, the device's first target is commanded to the group,
        /// the tag is added and all lists are reloaded. A slave with no slave type needs one picked
        /// in a dialog first; cancelling leaves the device unchanged and sends nothing.
        /// </summary>
        private void AddDeviceToGroup( IDeviceDisplayTag deviceTag, IGroupDisplayTag group, bool sendDaliCommand )
        {
            if ( sendDaliCommand )
            {
                bool changeSlaveType = false;
                var slaveType = SwitchSlaveType.None;

                if ( deviceTag.IsSlave && ( deviceTag.Device.SlaveType == SwitchSlaveType.None ) )
                {
                    slaveType = ShowSlaveTypeDialog();
                    if ( slaveType == SwitchSlaveType.None )
                        return;

                    changeSlaveType = true;
                }

                // The wait cursor is cleared in the finally block, even when a bus call throws.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    if ( changeSlaveType )
                    {
                        _Manager.SetSlaveType( deviceTag.Device, slaveType );
                    }

                    _Manager.SetDeviceTarget1ToGroupAndDisable234( deviceTag.Device, (byte)group.GroupId, deviceTag.IsSlave );
                    group.AddDevice( deviceTag );

                    UpdateDevicesAll();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
            else
            {
                group.AddDevice( deviceTag );
            }
        }

        /// <summary>
        /// Asks for a slave type without offering Disabled. Returns None when the dialog is missing
        /// or not confirmed, which AddDeviceToGroup treats as a cancel.
        /// </summary>
        private SwitchSlaveType ShowSlaveTypeDialog()
        {
            var dialog = ViewModelFactory.DefaultInstance.MainViewModelInstance.SlaveTypeSelectionDialogVm;
            if ( dialog != null )
            {
                dialog.SlaveTypeSelectionDialogTitle = "Please select a slave type to continue";
                dialog.SelectedType = SwitchSlaveType.None;
                dialog.OldSlaveType = SwitchSlaveType.None;
                dialog.AllowDisabled = false;
                dialog.Show();

                if ( dialog.OkClicked )
                {
                    return dialog.SelectedType;
                }
            }
            return SwitchSlaveType.None;
        }

        /// <summary>
        /// Sets the device's first target back to broadcast, removes the tag from the group and
        /// reloads the lists.
        /// </summary>
        private void RemoveDeviceFromGroupAndSetBroadcast( IDeviceDisplayTag deviceTag, IGroupDisplayTag group )
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                _Manager.SetDeviceTarget1ToBroadcastAndDisable234( deviceTag.Device, (byte)group.GroupId, deviceTag.IsSlave );
                group.RemoveDevice( deviceTag );

                UpdateDevicesAll();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Moves the device's first target from one group to the other with one manager call, then
        /// moves the tag between the group records and reloads.
        /// </summary>
        private void ChangeDeviceFromGroupToGroup( IDeviceDisplayTag deviceTag, IGroupDisplayTag previousGroup, IGroupDisplayTag targetGroup )
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                _Manager.ChangeDeviceTarget1ToGroupFromGroup( deviceTag.Device, (byte)previousGroup.GroupId, (byte)targetGroup.GroupId, deviceTag.IsSlave );

                // Change the device group record
                previousGroup.RemoveDevice( deviceTag );
                targetGroup.AddDevice( deviceTag );

                UpdateDevicesAll();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Drags that start in a group allow copy or move; while dragging over a target, the effect
        /// is always shown as a move.
        /// </summary>
        private void OnStartDrag( IDragCondition dragInfo )
        {
            dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
        }

        private void OnDragOver( IDropCondition dropInfo )
        {
            dropInfo.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// A drop onto a group: a device from another group is moved there; a device from outside
        /// any group is added only if its tag is not marked used; a drop back on the origin group
        /// does nothing. Drops without a device tag or a group target are ignored.
        /// </summary>
        private void OnDrop( IDropCondition dropInfo )
        {
            var draggedItem = dropInfo.Data as IDeviceDisplayTag;
            var targetGroupTag = dropInfo.Destination as IGroupDisplayTag;
            var origin = dropInfo.DragConditionInfo != null ? dropInfo.DragConditionInfo.Origin : null;

            if ( targetGroupTag != null && draggedItem != null )
            {
                var sourceGroupTag = origin as IGroupDisplayTag;
                if ( sourceGroupTag != targetGroupTag )
                {
                    if ( sourceGroupTag != null )
                    {
                        ChangeDeviceFromGroupToGroup( draggedItem, sourceGroupTag, targetGroupTag );
                    }
                    else if ( !draggedItem.IsUsed )
                    {
                        AddDeviceToGroup( draggedItem, targetGroupTag, true );
                    }
                }
            }
        }

        /// <summary>
        /// Blocks dragging unsupported devices and tags already marked used; other tags from the
        /// list may be copied or moved.
        /// </summary>
        private void OnStartDragFromList( IDragCondition dragInfo )
        {
            var device = dragInfo.Data as IDeviceDisplayTag;

            if ( ( device == null ) || ( device.Device is UnsupportedDevice ) )
            {
                // Can't drag unsupported device
                dragInfo.Effects = DragDropEffects.None;
                return;
            }

            if ( !device.IsUsed )
            {
                dragInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            }
            else
            {
                dragInfo.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Drop onto the control gear list: the tag is marked unused, and if it came from a group
        /// the device is set back to broadcast and removed from that group.
        /// </summary>
        private void OnDropToControlGears( IDropCondition dropInfo )
        {
            var draggedItem = dropInfo.Data as IDeviceDisplayTag;
            var targetGroup = dropInfo.Destination as AsyncObservableCollection<IDeviceDisplayTag>;
            var origin = dropInfo.DragConditionInfo != null ? dropInfo.DragConditionInfo.Origin : null;

            if ( draggedItem != null && targetGroup != null )
            {
                draggedItem.IsUsed = false;
                var sourceGroup = origin as IGroupDisplayTag;
                if ( sourceGroup != null )
                {
                    RemoveDeviceFromGroupAndSetBroadcast( draggedItem, sourceGroup );
                }
            }
        }

        /// <summary>
        /// Read the switch data and update the data on the switch configuration
        /// </summary>
        protected void ReadSwitch()
        {
            // A plain switch is read through the panel's edited switch, with index 1 for a slave
            // tag and 0 for the master; a multi-sensor reads its embedded switch with index 0.
            // Both reads run on a pool task and refresh the panel afterwards.
            if ( _SwitchConfiguration.EditedDeviceDisplay.Device.DeviceType == ( byte )DeviceType.SimpleWizardDeviceType.SWITCH )
            {
                var deviceSwitch = _SwitchConfiguration.EditedSwitch;
                if ( deviceSwitch != null )
                {
                    Task.Factory.StartNew( () =>
                    {
                        if ( _SwitchConfiguration.EditedDeviceDisplay.IsSlave )
                        {
                            _Manager.ReadSwitchSimple( deviceSwitch, true, 1 );
                        }
                        else
                        {
                            _Manager.ReadSwitchSimple( deviceSwitch, true, 0 );
                        }

                        _SwitchConfiguration.RefreshUi();
                    } );
                }
            }
            else if ( _SwitchConfiguration.EditedDeviceDisplay.Device.DeviceType == ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI )
            {
                var deviceSensor = _SwitchConfiguration.EditedDeviceDisplay.Device as ICyvetiaSensor;
                if ( deviceSensor != null )
                {
                    Task.Factory.StartNew( () =>
                    {
                        _Manager.ReadSwitchSimple( deviceSensor.SwitchDevice, true, 0 );

                        _SwitchConfiguration.RefreshUi();
                    } );
                }
            }
        }

        /// <summary>
        /// Update the switch data that got from switch configuration
        /// </summary>
        protected void UpdateSwitch()
        {
            // Writes back with the same index choice as ReadSwitch; no re-read or list refresh
            // follows the write.
            if ( _SwitchConfiguration.EditedDeviceDisplay.Device.DeviceType == ( byte )DeviceType.SimpleWizardDeviceType.SWITCH )
            {
                var deviceSwitch = _SwitchConfiguration.EditedSwitch;
                if ( deviceSwitch != null )
                {
                    Task.Factory.StartNew( () =>
                    {
                        if ( _SwitchConfiguration.EditedDeviceDisplay.IsSlave )
                        {
                            _Manager.UpdateSwitchSimple( deviceSwitch, 1 );
                        }
                        else
                        {
                            _Manager.UpdateSwitchSimple( deviceSwitch, 0 );
                        }
                    } );
                }
            }
            else if ( _SwitchConfiguration.EditedDeviceDisplay.Device.DeviceType == ( byte )DeviceType.SimpleWizardDeviceType.SENSOR_MULTI )
            {
                var deviceSensor = _SwitchConfiguration.EditedDeviceDisplay.Device as ICyvetiaSensor;
                if ( deviceSensor != null )
                {
                    Task.Factory.StartNew( () =>
                    {
                        _Manager.UpdateSwitchSimple( deviceSensor.SwitchDevice, 0 );
                    } );
                }
            }
        }

        protected void ResetSwitch()
        {
            // Re-reads the panel only when the user confirmed and the reset ran.
            if ( ResetControlDevice( _SwitchConfiguration.EditedSwitch ) )
            {
                ReadSwitch();
            }
        }

        /// <summary>
        /// Lets the user pick a new slave type, with Disabled allowed and the current type
        /// preselected. Only a confirmed, different type is written; the lists are then reloaded,
        /// since the slave tag's icon depends on the slave type, and the switch is re-read.
        /// </summary>
        protected void ChangeSlaveType()
        {
            ICyvetiaSwitch switchDevice = _SwitchConfiguration.EditedSwitch;

            SlaveTypeSelectionDialogViewModel slaveTypeSelectionDialogViewModel = ViewModelFactory.DefaultInstance.MainViewModelInstance.SlaveTypeSelectionDialogVm;
            if ( slaveTypeSelectionDialogViewModel != null )
            {
                slaveTypeSelectionDialogViewModel.SlaveTypeSelectionDialogTitle = "Please select the new slave type";
                slaveTypeSelectionDialogViewModel.SelectedType = switchDevice.SlaveType;
                slaveTypeSelectionDialogViewModel.OldSlaveType = switchDevice.SlaveType;
                slaveTypeSelectionDialogViewModel.AllowDisabled = true;
                slaveTypeSelectionDialogViewModel.Show();

                if ( slaveTypeSelectionDialogViewModel.OkClicked )
                {
                    var slaveType = slaveTypeSelectionDialogViewModel.SelectedType;
                    if ( slaveType != switchDevice.SlaveType )
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        try
                        {
                            _Manager.SetSlaveType( switchDevice, slaveType );
                            UpdateDevicesAll();
                            ReadSwitch();
                        }
                        finally
                        {
                            Mouse.OverrideCursor = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read the sensor data and update the data on the sensor configuration
        /// </summary>
        protected void ReadSensor()
        {
            var deviceSensor = _SensorConfiguration.EditedSensor;
            if ( deviceSensor != null )
            {
                // Reads on a pool task and refreshes the sensor panel afterwards.
                Task.Factory.StartNew( () =>
                {
                    _Manager.ReadSensorSimple( deviceSensor, true );

                    _SensorConfiguration.RefreshUi();
                } );
            }
        }

        protected void ReadLuxLevel()
        {
            var deviceSensor = _SensorConfiguration.EditedSensor;

            // Runs on the calling thread, unlike the other reads in this class.
            _Manager.ReadLuxLevel( deviceSensor );
        }

        /// <summary>
        /// Update the sensor data that got from sensor configuration
        /// </summary>
        protected void UpdateSensor()
        {
            var deviceSensor = _SensorConfiguration.EditedSensor;
            if ( deviceSensor != null )
            {
                // Writes on a pool task, then reloads the lists through the GUI dispatcher.
                Task.Factory.StartNew( () =>
                    {
                        _Manager.UpdateSensorSimple( deviceSensor );
                        UpdateDevicesOnGuiThread();          // Update Cyvetia Sensor icon when sensor mode/status changed.
                    } );
            }
        }

        protected void ResetSensor()
        {
            // Re-reads the sensor only when the reset was confirmed and ran.
            if ( ResetControlDevice( _SensorConfiguration.EditedSensor ) )
            {
                ReadSensor();
            }
        }

        /// <summary>
        /// Read the control gear data and update the data on the control gear configuration
        /// </summary>
        protected void ReadControlGear()
        {
            // Reads on a pool task and returns as soon as the task starts. On success the data
            // goes to the panel and the wait handle is signalled for VerifyWrittenValues; on
            // failure a message box is shown and the handle stays unsignalled, so a pending
            // verification times out.
            var device = _ControlGearConfiguration.EditedDevice;
            if ( device != null )
            {
                Task.Factory.StartNew( () =>
                {
                    var ballastData = _Manager.ReadControlGearSimple( device, true );
                    if ( ballastData != null )
                    {
                        _ControlGearConfiguration.BallastData = ballastData;
                        _waitHandleForReadComplete.Set();
                    }
                    else
                    {
                        WizardHelper.ShowMessageBoxSimpleWizard( "Read ECG Failed", MessageBoxButton.OK,
                            "Can't read from ECG at address " + device.Address +
                            ". Please make sure it is connected and try again later or go back to Step 3 to rescan the network." );
                    }
                } );
            }
        }

        /// <summary>
        /// Writes the panel's values, re-reads the gear and checks the result. The handle is reset
        /// first so a signal left by an earlier read cannot satisfy this check. Because
        /// ReadControlGear only starts its own task, rereadTask completes before the read does,
        /// which is why VerifyWrittenValues waits on the handle.
        /// </summary>
        protected void UpdateControlGear()
        {
            var device = _ControlGearConfiguration.EditedDevice;
            if ( device != null )
            {
                _waitHandleForReadComplete.Reset();
                _ControlGearConfiguration.UpdateBallastDataFromUi();
                var ballastData = _ControlGearConfiguration.BallastData;

                // Captured before the write, in the same order as valueNames in
                // VerifyWrittenValues; scenes 0, 1, 2 and 14 are the report's Scene 1 to 3 and
                // Warn Scene.
                byte[] requestedValues = new byte[]{
                    ballastData.Maximum.Value,
                    ballastData.Minimum.Value,
                    ballastData.Scenes[0].Value,
                    ballastData.Scenes[1].Value,
                    ballastData.Scenes[2].Value,
                    ballastData.Scenes[14].Value,
                    ballastData.PowerOnLevel.Value,
                    ballastData.FadeTime,
                    ballastData.FadeRate};

                var writeTask = Task.Factory.StartNew( () =>
                {
                    _Manager.UpdateControlGearSimple( device, _ControlGearConfiguration.BallastData );
                } );

                var rereadTask = writeTask.ContinueWith( ( continuation ) => ReadControlGear() );
                rereadTask.ContinueWith( (continuation) => VerifyWrittenValues(requestedValues, device) );
            }
        }

        /// <summary>
        /// Waits up to 10000 ms for the re-read and returns without a warning on timeout. Otherwise
        /// it compares the nine requested bytes with the values read back, position by position,
        /// and lists the names of those that differ; if only Min Level and Fade Rate differ, the
        /// warning lists Min Level, Fade Rate.
        /// </summary>
        private void VerifyWrittenValues(byte[] requestedValues, ICyvetiaDevice device)
        {
            if ( !_waitHandleForReadComplete.WaitOne( 10000 ) )
            {
                return;
            }

            string[] valueNames = new string[]{
                    "Max Level",
                    "Min Level",
                    "Scene 1",
                    "Scene 2",
                    "Scene 3",
                    "Warn Scene",
                    "Power On Level",
                    "Fade Time",
                    "Fade Rate"};

            // The panel's BallastData now holds the data from the re-read that signalled the
            // handle.
            var newBallastData = _ControlGearConfiguration.BallastData;

            byte[] newValues = new byte[]{
                    newBallastData.Maximum.Value,
                    newBallastData.Minimum.Value,
                    newBallastData.Scenes[0].Value,
                    newBallastData.Scenes[1].Value,
                    newBallastData.Scenes[2].Value,
                    newBallastData.Scenes[14].Value,
                    newBallastData.PowerOnLevel.Value,
                    newBallastData.FadeTime,
                    newBallastData.FadeRate};

            string parametersNotChangedAsExpected = string.Empty;

            // Nine positions, the length of both value arrays and of valueNames.
            for ( int i = 0; i < 9; i++ )
            {
                if ( requestedValues[i] != newValues[i] )
                {
                    if ( string.IsNullOrEmpty( parametersNotChangedAsExpected ) )
                    {
                        parametersNotChangedAsExpected = valueNames[i];
                    }
                    else
                    {
                        parametersNotChangedAsExpected += ", " + valueNames[i];
                    }
                }
            }

            if ( !string.IsNullOrEmpty( parametersNotChangedAsExpected ) )
            {
                string warning = "Some parameters are not saved" +
                    " to ECG " + device.Address + " as expected probably because the device does not support that configuration." +
                    " Please check these parameters:\n\n" +
                    parametersNotChangedAsExpected;

                WizardHelper.ShowMessageBoxSimpleWizard( "Warning", MessageBoxButton.OK, warning );
            }
        }

        /// <summary>
        /// Asks for confirmation, then resets the gear, reloads the lists and re-reads the gear
        /// into the panel.
        /// </summary>
        protected void ResetControlGear()
        {
            var device = _ControlGearConfiguration.EditedDevice;
            if ( device != null )
            {
                var res = WizardHelper.ShowYesNoQuestionSimpleWizard( "Reset Device", "Issuing a reset to DALI devices resets them to factory default settings." +
                                "\nThe reset erases group, scene and other settings." +
                                "\nDo you really want to reset device " + device.Address + "?" );
                if ( res )
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        _Manager.ResetControlGear( device );
                        UpdateDevicesAll();
                        ReadControlGear();
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when a device was given and the user confirmed; by then the reset and
        /// list reload have run. ResetSwitch and ResetSensor re-read only on true.
        /// </summary>
        private bool ResetControlDevice( ICyvetiaDevice device )
        {
            if ( device != null )
            {
                var res = WizardHelper.ShowYesNoQuestionSimpleWizard( "Reset Device", "Issuing a reset to DALI devices resets them to factory default settings." +
                                "\nThe reset erases group, scene and other settings." +
                                "\nThe reset affects both the master and slave devices at the same address." +
                                "\nDo you really want to reset device " + device.Address + "?" );
                if ( res )
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        _Manager.ResetControlDevice( device );
                        UpdateDevicesAll();
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                    return true;
                }
            }
            return false;
        }

        protected override int GetHelpTopicId()
        {
            return HelpConstants.ConfigurationStepId;
        }
        /// <summary>
        /// Fixed title of this step, the sixth of six.
        /// </summary>
        protected override string GetStepTitle()
        {
            return "6/6 Configure";
        }
        #endregion // Private Methods
    }
}
