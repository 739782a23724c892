/*
 * Acts as the shell view model that owns the wizard's child view models and its navigation.
 * Initialise must run first: it stores the power supply interfaces in WizardHelper and fetches
 * every child view model from ViewModelFactory. It then lets InitialiseWizard map each
 * CommissioningStage to its stage view model and give those stages the power supply, sort manager
 * and device manager. Navigation requests from the step bar go through the command built in
 * Initialise and are forwarded to WizardVm by stage. Close asks the user first and, for a mode 3
 * power supply, switches it back to mode 1 before closing the view.
 */
using System.ComponentModel.Composition;
using Lorsalix.App;
using Lorsalix.App.Common;
using Lorsalix.App.IO.Common;
using Lorsalix.App.UI.Common;
using Lorsalix.App.UI.WPF.Common;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Applications.ViewModels
{
		[Export]
		public class MainViewModel : AppViewModel<IMainView>
		{
				#region Fields
				#region View Properties
				private string _Title;

				/// <summary>
				/// Child view models; Initialise assigns these fields directly, so no
				/// PropertyChanged is raised for them at that point.
				/// </summary>
				private NavigationStepViewModel _NavigationStepVm;
				private WizardViewModel _WizardVm;
				private AboutViewModel _AboutVm;
				private PreferencesViewModel _PreferencesVm;
				private AddressSelectionDialogViewModel _addressSelectionDialogVm;
				private SlaveTypeSelectionDialogViewModel _slaveTypeSelectionDialogVm;
				private FloatingMessageViewModel _floatingMessageViewVm;
				#endregion
				#endregion

				#region Construction
				[ImportingConstructor]
				public MainViewModel(IMainView view) : base(view)
				{
						// Set on the field, so construction raises no change notification.
						_Title = "Simple Wizard";
				}
				#endregion

				#region Properties
				#region View Properties
				public string Title
				{
						get { return _Title; }
						// Raises PropertyChanged only when the value actually changes; the other
						// properties below follow the same pattern.
						set
						{
								if (_Title != value)
								{
										_Title = value;
										RaisePropertyChanged(() => Title);
								}
						}
				}

				public NavigationStepViewModel NavigationStepVm
				{
						get { return _NavigationStepVm; }
						set
						{
								if (_NavigationStepVm != value)
								{
										_NavigationStepVm = value;
										RaisePropertyChanged(() => NavigationStepVm);
								}
						}
				}

				public WizardViewModel WizardVm
				{
						get { return _WizardVm; }
						set
						{
								if (_WizardVm != value)
								{
										_WizardVm = value;
										RaisePropertyChanged(() => WizardVm);
								}
						}
				}

				public AboutViewModel AboutVm
				{
						get { return _AboutVm; }
						set
						{
								if (_AboutVm != value)
								{
										_AboutVm = value;
										RaisePropertyChanged(() => AboutVm);
								}
						}
				}

				public PreferencesViewModel PreferencesVm
				{
						get { return _PreferencesVm; }
						set
						{
								if (_PreferencesVm != value)
								{
										_PreferencesVm = value;
										RaisePropertyChanged(() => PreferencesVm);
								}
						}
				}

				public AddressSelectionDialogViewModel AddressSelectionDialogVm
				{
						get { return _addressSelectionDialogVm; }
						set
						{
								if (_addressSelectionDialogVm != value)
								{
										_addressSelectionDialogVm = value;
										RaisePropertyChanged(() => AddressSelectionDialogVm);
								}
						}
				}

				public SlaveTypeSelectionDialogViewModel SlaveTypeSelectionDialogVm
				{
						get { return _slaveTypeSelectionDialogVm; }
						set
						{
								if (_slaveTypeSelectionDialogVm != value)
								{
										_slaveTypeSelectionDialogVm = value;
										RaisePropertyChanged(() => SlaveTypeSelectionDialogVm);
								}
						}
				}

				public FloatingMessageViewModel FloatingMessageViewVm
				{
						get { return _floatingMessageViewVm; }
						set
						{
								if (_floatingMessageViewVm != value)
								{
										_floatingMessageViewVm = value;
										RaisePropertyChanged(() => FloatingMessageViewVm);
								}
						}
				}
				#endregion
				#endregion


				#region Methods
				/// <summary>
				/// Order matters here: InitialiseWizard reads both WizardHelper interfaces and
				/// _WizardVm, so these assignments have to come before that call.
				/// </summary>
				public void Initialise()				
				{
						//Initialise default port and power supplyt interface
						Common.WizardHelper.DefaultPowerSupply = ObjectComposer.DefaultInstance.Get<IPowerSupply>();
						Common.WizardHelper.DefaultCommM3 = ObjectComposer.DefaultInstance.Get<IPowerSupplyCommM3>();

						//Initialise all views
						_NavigationStepVm = ViewModelFactory.DefaultInstance.Get<NavigationStepViewModel>();
						// InitialiseWizard writes StageViewModels onto this instance, so it must
						// exist before that call.
						_WizardVm = ViewModelFactory.DefaultInstance.Get<WizardViewModel>();
						_AboutVm = ViewModelFactory.DefaultInstance.Get<AboutViewModel>();
						_PreferencesVm = ViewModelFactory.DefaultInstance.Get<PreferencesViewModel>();
						_addressSelectionDialogVm = ViewModelFactory.DefaultInstance.Get<AddressSelectionDialogViewModel>();
						_slaveTypeSelectionDialogVm = ViewModelFactory.DefaultInstance.Get<SlaveTypeSelectionDialogViewModel>();
						_floatingMessageViewVm = ViewModelFactory.DefaultInstance.Get<FloatingMessageViewModel>();

						//Initialise Wizard Stages
						InitialiseWizard();

						//Wire Up Navigate Command
						_NavigationStepVm.NavigateCommand = new AppDelegateCommand(Navigate, CanNavigate);
				}

				/// <summary>
				/// Each stage appears once as a dictionary key; adding the same CommissioningStage
				/// twice in the initializer would throw ArgumentException.
				/// </summary>
				protected void InitialiseWizard()
				{
						//Create Stage View Models
						var testWiringVm = ViewModelFactory.DefaultInstance.Get<TestWiringViewModel>();
						var findDevicesVm = ViewModelFactory.DefaultInstance.Get<TestFindNewDevicesViewModel>();
						var checkDevicesVm = ViewModelFactory.DefaultInstance.Get<TestDeviceListViewModel>();
						var sortEcgVm = ViewModelFactory.DefaultInstance.Get<SortDeviceAddressViewModel>();
						var sortEcdVm = ViewModelFactory.DefaultInstance.Get<SortControlDeviceViewModel>();
						var configEcgVm = ViewModelFactory.DefaultInstance.Get<DeviceConfigurationViewModel>();


						//Connect wizard to Stage View Models
						_WizardVm.StageViewModels = new System.Collections.Generic.Dictionary<CommissioningStage, INavigableViewModel>()
						                            	{
						                            			{CommissioningStage.TestWiring, testWiringVm},
						                            			{CommissioningStage.FindNewDevices, findDevicesVm},
						                            			{CommissioningStage.CheckDeviceList, checkDevicesVm},
						                            			{CommissioningStage.SortECGAddresses, sortEcgVm},
						                            			{CommissioningStage.SortECDAddresses, sortEcdVm},
						                            			{CommissioningStage.ConfigureDevices, configEcgVm},
						                            	};


						//Perform extra init on stages
						var audioPlayer = ObjectComposer.DefaultInstance.Get<IAudioPlayer>();
						// Built from WizardHelper.DefaultCommM3, which is set in Initialise, so
						// calling this method on its own would pass whatever that property held
						// before.
						var manager = new SimpleWizard.Applications.Logic.DeviceManagerM3(WizardHelper.DefaultCommM3);
						sortEcgVm.PowerSupply = WizardHelper.DefaultPowerSupply;						
						// The sort manager is given the stage's own DialViewModel, tying the sort
						// logic to that stage's dial.
						sortEcgVm.SortManager = new Logic.DeviceSortManager(manager, sortEcgVm.DialViewModel, audioPlayer);
						// The configuration stage is handed the SimpleDeviceManager of the
						// check-device-list stage rather than its own.
						configEcgVm.Manager = checkDevicesVm.SimpleDeviceManager;
				}

				public void Show()
				{
						ViewCore.Show();
				}

				public void Close()
				{
						// Ask for confirmation
						if(WizardHelper.ShowYesNoQuestionSimpleWizard("Simple Wizard", "Do you want to close the application?"))
						{
							// If using PS m3 , default back to mode 1 before leave.

								var psM3 = WizardHelper.DefaultCommM3 as Mode3serial.PSmodethree;
								// The as-cast yields null for any other comm type, so only a
								// PSmodethree is switched back to mode 1.
								if(psM3 != null)
								{
										psM3.SwitchMode3To1();									
								}

								// Reached only after a yes answer; a no leaves the window open.
								ViewCore.Close();								
						}

				}
				#endregion

				/// <summary>
				/// Nothing is wired here; the navigate command is created in Initialise, once
				/// _NavigationStepVm and _WizardVm exist.
				/// </summary>
				protected override void WireCommands()
				{
				}

				#region View Event Handlers

				/// <summary>
				/// Parameters that are not a CommissioningStage are ignored without error.
				/// </summary>
				protected void Navigate(object param)
				{
						// Check if the parameter is a valid commissioning stage and pass it on to Wizard VM
						if (param is CommissioningStage)
						{
								_WizardVm.Navigate((CommissioningStage)param);
						}
				}

				protected bool CanNavigate(object param)
				{
						// The && short-circuit checks the type before the cast, so a non-stage
						// parameter disables the command instead of throwing.
						return (param is CommissioningStage) && _WizardVm.CanNavigate((CommissioningStage)param);
				}
				#endregion
		}
}
