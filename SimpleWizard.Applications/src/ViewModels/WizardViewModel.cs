using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Waf.Applications;
using System.Windows.Input;
using Lorsalix.App.UI.WPF.Common;
using Lorsalix.App.UI.WPF.Helper;
using SimpleWizard.Applications.Common;
using System.Windows.Forms;
using System.Linq;

namespace SimpleWizard.Applications.ViewModels
{
    [Export]
    public class WizardViewModel : AppDataModel
    {
        #region Member Fields
        /// <summary>
        /// The order in which the values enumerate sets the Back/Next chain built by BuildLinking.
        /// </summary>
        private IDictionary<CommissioningStage, INavigableViewModel> _StageViewModels;

        // for navigation buttons
        private ICommand _NavigateNextCommand;
        private ICommand _NavigatePreviousCommand;
        private ICommand _FinishCommand;
        private ICommand _HelpCommand;

        // for changing views
        private INavigableViewModel _FirstViewModel;
        private INavigableViewModel _CurrentViewModel;
        private object _CurrentView;

        // for changing navigation button states
        private bool _IsAtFirstView;
        private bool _IsAtLastView;
        #endregion

        #region Constructor

        public WizardViewModel()
        {
            WireCommands();
        }

        #endregion

        #region Wizard Properties

        /// <summary>
        /// Dictonary that used to manage the mapping of Enum key and it's corresponding view model
        /// </summary>
        public IDictionary<CommissioningStage, INavigableViewModel> StageViewModels
        {
            get { return _StageViewModels; }
            set
            {
                if (_StageViewModels != value)
                {
                    _StageViewModels = value;
                    RaisePropertyChanged(() => StageViewModels);
                    // Links must exist before the first view model is shown, because the
                    // CurrentViewModel setter reads NextViewModel and PreviousViewModel.
                    BuildLinking();

                    // Null when the dictionary is empty. Activated before it is shown, as on every
                    // other move.
                    if (_FirstViewModel != null) _FirstViewModel.Activate();
                    CurrentViewModel = _FirstViewModel;
                }
            }
        }

        #endregion

        #region Control Buttons Properties

        public ICommand NavigateNextCommand
        {
            get { return _NavigateNextCommand; }
            set
            {
                if (_NavigateNextCommand != value)
                {
                    _NavigateNextCommand = value;
                    RaisePropertyChanged(() => NavigateNextCommand);
                }
            }
        }

        public ICommand NavigatePreviousCommand
        {
            get { return _NavigatePreviousCommand; }
            set
            {
                if (_NavigatePreviousCommand != value)
                {
                    _NavigatePreviousCommand = value;
                    RaisePropertyChanged(() => NavigatePreviousCommand);
                }
            }
        }

        public ICommand FinishCommand
        {
            get { return _FinishCommand; }
            set
            {
                if (_FinishCommand != value)
                {
                    _FinishCommand = value;
                    RaisePropertyChanged(() => FinishCommand);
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

        /// <summary>
        /// Properties to hold view model that currently displaying
        /// <remarks>
        /// We are reusing window for displaying different view so we need to hold view model to keep track the context
        /// </remarks>
        /// </summary>

        public INavigableViewModel CurrentViewModel
        {
            get { return _CurrentViewModel; }
            set
            {
                if (_CurrentViewModel != value)
                {
                    // remove event listener when switch between windows, guard against multiple event handler registrations
                    if (_CurrentViewModel != null)
                    {
                        // Without removing the listener, a page shown again would receive
                        // duplicate handlers.
                        RemoveWeakEventListener(_CurrentViewModel, OnViewModelPropertyChanged);
                    }

                    _CurrentViewModel = value;
                    RaisePropertyChanged(() => CurrentViewModel);

                    // An empty stage list leaves no page to show.
                    if (_CurrentViewModel == null)
                    {
                        CurrentView = null;
                        UpdateCommandStates();
                        return;
                    }

                    // this way, the class will be able to receive event raised by the views and modify
                    // behavior of the the class accordingly
                    ViewModelFactory.DefaultInstance.MainViewModelInstance.NavigationStepVm.CurrentStepTitle = _CurrentViewModel.StepTitle;

                    // add back event listener after change
                    AddWeakEventListener(_CurrentViewModel, OnViewModelPropertyChanged);

                    // value is not null here, so its StepTitle and View can be read here and above.
                    CurrentView = _CurrentViewModel.View;
                    UpdateCommandStates();

                    // to disable/enable buttons
                    IsAtFirstView = (_CurrentViewModel.PreviousViewModel == null);
                    IsAtLastView = (_CurrentViewModel.NextViewModel == null);
                }
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Property names are compared as strings. Renaming IsQualified or IsWorking stops the
            // button refresh.
            if (propertyChangedEventArgs.PropertyName == "IsQualified" ||
                propertyChangedEventArgs.PropertyName == "IsWorking")
            {
                UpdateCommandStates();
            }
        }

        /// <summary>
        /// the CurrentView itself is always a window that embeded by different views based on the current view model
        /// <remarks>
        /// When Use CurrentView does some binding, say, binding the header of the window CurrentViewModel.StepTitle, we do not care what view do we
        /// have now, as we use the same way to change window (reusing window) for each stage of wizard, we have to keep track of current view in order 
        /// to run the right behavior
        /// </remarks>
        /// </summary>
        public object CurrentView
        {
            get { return _CurrentView; }
            set
            {
                if (_CurrentView != value)
                {
                    _CurrentView = value;
                    RaisePropertyChanged(() => CurrentView);
                }
            }
        }

        /// <summary>
        /// To change state of the "Back" button
        /// </summary>
        public bool IsAtFirstView
        {
            get { return _IsAtFirstView; }
            set
            {
                if (_IsAtFirstView != value)
                {
                    _IsAtFirstView = value;
                    RaisePropertyChanged(() => IsAtFirstView);
                }
            }
        }

        /// <summary>
        /// To change state of the "Next" button
        /// </summary>
        public bool IsAtLastView
        {
            get { return _IsAtLastView; }
            set
            {
                if (_IsAtLastView != value)
                {
                    _IsAtLastView = value;
                    RaisePropertyChanged(() => IsAtLastView);
                }
            }
        }
        #endregion

        #region Control Buttons Behaviors

        protected void WireCommands()
        {
            _NavigateNextCommand = new DelegateCommand(NavigateNext, CanNavigateNext);
            _NavigatePreviousCommand = new DelegateCommand(NavigatePrevious, CanNavigatePrevious);
            _FinishCommand = new DelegateCommand(Finish, CanFinish);
            _HelpCommand = new DelegateCommand(ShowHelp, CanShowHelp);
        }

        protected void UpdateCommandStates()
        {
            CommandHelper.RaiseCanExecuteChanged(_NavigateNextCommand);
            CommandHelper.RaiseCanExecuteChanged(_NavigatePreviousCommand);
            // Each page has its own help topic.
            CommandHelper.RaiseCanExecuteChanged(_HelpCommand);
        }
        #endregion
        
        #region Business Methods

        /// <summary>
        /// Create link between different view models, similar to double linked list
        /// </summary>
        protected void BuildLinking()
        {
            INavigableViewModel previous = null;
            var viewModels = _StageViewModels.Values.ToList();
            foreach (INavigableViewModel viewModel in viewModels)
            {
                // Links from an earlier chain are cleared, so the first keeps no previous and the
                // last no next.
                viewModel.PreviousViewModel = null;
                viewModel.NextViewModel = null;
                if (previous != null)
                {
                    // Each view model gets its previous and next links set in turn. The first has
                    // no previous and the last has no next, which drives IsAtFirstView and
                    // IsAtLastView.
                    viewModel.PreviousViewModel = previous;
                    previous.NextViewModel = viewModel;
                }
                previous = viewModel;
            }

            // store the root node so that we can set it to target window when wizard show first time
            _FirstViewModel = viewModels.Any() ? viewModels.First() : null;
        }

        /// <summary>
        /// Fetch view model from dictionary based on the stage and change window to it
        /// </summary>
        public void Navigate(CommissioningStage stage)
        {
            // ensure could navigate to stage that we added
            if (_StageViewModels.ContainsKey(stage) && CurrentViewModel != null &&
                CurrentViewModel.Deactivate())
            {
                // Deactivate on the current page can veto the move, and then nothing changes.
                INavigableViewModel newVm = _StageViewModels[stage];
                newVm.Activate();
                CurrentViewModel = newVm;
            }
        }

        public bool CanNavigate(CommissioningStage stage)
        {
            return _StageViewModels.ContainsKey(stage);
        }
        #endregion

        #region Navigation Methods

        public void NavigateNext()
        {
            // continue: only call navigate function when we can
            if (CanNavigateNext() && CurrentViewModel.Deactivate())
            {
                // The target is activated before it becomes current, so its setup runs before its
                // view is shown.
                _CurrentViewModel.NextViewModel.Activate();
                CurrentViewModel = _CurrentViewModel.NextViewModel;
            }
        }

        /// <summary>
        /// Checks the conditions needed for external call of the method.
        /// </summary>
        /// <returns>
        /// True when the following conditions are satisfied:
        /// - the current view model is not null
        /// - the current view model is qualified
        /// - the current view model is currently not executing tasks
        /// - there is a next view model for the current view model
        /// </returns>
        protected bool CanNavigateNext()
        {
            // Next needs the page to be qualified and idle. Previous needs only idle.
            return _CurrentViewModel != null &&
                   _CurrentViewModel.IsQualified &&
                   !_CurrentViewModel.IsWorking &&
                   _CurrentViewModel.NextViewModel != null;
        }

        /// <summary>
        /// Switches the view to the previous view of the current one.
        /// </summary>
        public void NavigatePrevious()
        {
            // only call navigate function when we can
            if (CanNavigatePrevious() && CurrentViewModel.Deactivate())
            {
                _CurrentViewModel.PreviousViewModel.Activate();
                CurrentViewModel = _CurrentViewModel.PreviousViewModel;
            }
        }

        /// <summary>
        /// Checks the conditions needed for external call of the method.
        /// </summary>
        /// <returns>
        /// True when the following conditions are satisfied:
        /// - the current view model is not null
        /// - there is a previous view model for the current view model
        /// - the current view model is currently not executing tasks
        /// </returns>
        protected bool CanNavigatePrevious()
        {
            return _CurrentViewModel != null &&
                   _CurrentViewModel.PreviousViewModel != null &&
                   !_CurrentViewModel.IsWorking;
        }

        /// <summary>
        /// Closes the wizard and performs final tasks.
        /// </summary>
        public void Finish()
        {
            ViewModelFactory.DefaultInstance.MainViewModelInstance.Close();
        }

        /// <summary>
        /// Checks the conditions needed for external call of the method.
        /// </summary>
        /// <returns>Always true.</returns>
        protected bool CanFinish()
        {
            // Always allow shutdown of the application regardless of whether it is in process of performing the commission process
            return true;
        }

        public void ShowHelp()
        {
            // The CHM topic id is passed as a string.
            Help.ShowHelp(null, HelpConstants.HelpFile, HelpNavigator.TopicId, _CurrentViewModel.HelpTopicId.ToString());
        }

        protected bool CanShowHelp()
        {
            // 0 means the page has no help topic.
            return _CurrentViewModel != null && _CurrentViewModel.HelpTopicId != 0;
        }
        #endregion

    }
}
