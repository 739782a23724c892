/*
 * Supplies the commands behind the navigation step bar and the current step title. Help, About and
 * Preferences commands are built in WireCommands and always enabled; their handlers reach the main
 * view model through ViewModelFactory.DefaultInstance.MainViewModelInstance. NavigateCommand is
 * not built here and stays null until MainViewModel.Initialise assigns it.
 */
using System.ComponentModel.Composition;
using System.Waf.Applications;
using System.Windows.Input;
using Lorsalix.App.UI.WPF.Common;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Applications.ViewModels
{
		[Export]
		public class NavigationStepViewModel : AppViewModel<INavigationStepView>
		{
				#region Fields
				#region View Properties

				/// <summary>
				/// Assigned from outside; the view binds to it through NavigateCommand.
				/// </summary>
				private ICommand _NavigateCommand;
				private ICommand _HelpCommand;
				private ICommand _AboutCommand;
				private ICommand _PreferencesCommand;
				private string _CurrentStepTitle;
				#endregion
				#endregion

				#region Construction
				[ImportingConstructor]
				public NavigationStepViewModel(INavigationStepView view) : base(view) { }
				#endregion

				#region Properties
				#region View Properties
				public ICommand NavigateCommand
				{
						get { return _NavigateCommand; }
						set
						{
								if (_NavigateCommand != value)
								{
										_NavigateCommand = value;
										RaisePropertyChanged(() => NavigateCommand);
								}
						}
				}

				public ICommand HelpCommand
				{
						get { return _HelpCommand; }
						set
						{
								if (_HelpCommand != value)
								{
										_HelpCommand = value;
										RaisePropertyChanged(() => HelpCommand);
								}
						}
				}

				public ICommand AboutCommand
				{
						get { return _AboutCommand; }
						set
						{
								if (_AboutCommand != value)
								{
										_AboutCommand = value;
										RaisePropertyChanged(() => AboutCommand);
								}
						}
				}

				public ICommand PreferencesCommand
				{
						get { return _PreferencesCommand; }
						set
						{
								if (_PreferencesCommand != value)
								{
										_PreferencesCommand = value;
										RaisePropertyChanged(() => PreferencesCommand);
								}
						}
				}

				public string CurrentStepTitle
				{
						get { return _CurrentStepTitle; }
						set
						{
								if (_CurrentStepTitle != value)
								{
										_CurrentStepTitle = value;
										RaisePropertyChanged(() => CurrentStepTitle);
								}
						}
				}
				#endregion
				#endregion


				/// <summary>
				/// Writes the backing fields directly, so no PropertyChanged is raised for these
				/// three commands.
				/// </summary>
				protected override void WireCommands()
				{
						_HelpCommand = new DelegateCommand(ShowHelp, CanShowHelp);
						_AboutCommand = new DelegateCommand(ShowAbout, CanShowAbout);
						_PreferencesCommand = new DelegateCommand(ShowPreferences, CanShowPreferences);
				}

				#region View Handlers

				/// <summary>
				/// Help has no logic here; WizardVm.ShowHelp decides what to show.
				/// </summary>
				public void ShowHelp()
				{
						// Pass Command down to Wizard
						ViewModelFactory.DefaultInstance.MainViewModelInstance.WizardVm.ShowHelp();
				}

				protected bool CanShowHelp()
				{
						return true;
				}

				public void ShowAbout()
				{
						// AboutVm is null until MainViewModel.Initialise or its setter assigns it;
						// the check makes the command a no-op before then.
						var vm = ViewModelFactory.DefaultInstance.MainViewModelInstance.AboutVm;
						if(vm !=null) vm.Show();
				}

				protected bool CanShowAbout()
				{
						return true;
				}

				public void ShowPreferences()
				{
						// Same guard as ShowAbout, for PreferencesVm.
						var vm = ViewModelFactory.DefaultInstance.MainViewModelInstance.PreferencesVm;
						if (vm != null) vm.Show();
				}

				/// <summary>
				/// Like the other two CanShow methods, always returns true, so the command is never
				/// disabled.
				/// </summary>
				protected bool CanShowPreferences()
				{
						return true;
				}
				#endregion

		}
}
