/*
 * Keeps one process-wide factory, set by Initialise, that holds the main view model and the
 * commands used to activate and deactivate views. Reading DefaultInstance before Initialise has
 * run throws an AppException, so startup has to call Initialise before any code reads it. Each
 * call to Initialise replaces the previous instance.
 */
using System.ComponentModel.Composition.Hosting;
using System.Windows.Input;
using Lorsalix.App.Common;
using Lorsalix.App.Common.Exceptions;
using Lorsalix.App.UI.WPF.Common;
using SimpleWizard.Applications.ViewModels;

namespace SimpleWizard.Applications.Common
{
    public class ViewModelFactory : BaseViewModelFactory
    {
        private static ViewModelFactory _defaultInstance;

        public ViewModelFactory(CompositionContainer container,
            ICommand activateViewCommand, ICommand deactivateViewCommand)
            : base(container)
        {
            ActivateViewCommand = activateViewCommand;
            DectivateViewCommand = deactivateViewCommand;
        }

        public static ViewModelFactory DefaultInstance
        {
            get
            {
                // Fails loudly rather than returning null, so a wrong startup order shows up at
                // the first use.
                if (_defaultInstance == null)
                {
                    throw new AppException("Default ViewModelFactory has not been initialised", true);
                }

                return _defaultInstance;
            }
        }

        protected MainViewModel MainVm;

        public MainViewModel MainViewModelInstance 
        { 
            get {return MainVm;}
            protected set { MainVm = value; }
        }

        public object MainView
        {
            get
            {
                // Gives null while no main view model is set, instead of throwing.
                return MainVm == null ? null : MainVm.View;
            }
        }

        public ICommand ActivateViewCommand { get; protected set; }

        public ICommand DectivateViewCommand { get; protected set; }

        public static void Initialise(MainViewModel mainViewModel, CompositionContainer container,
            ICommand activateViewCommand, ICommand deactivateViewCommand)
        {
            // Builds the instance first and then sets the main view model through the protected
            // setter, which only the class itself can reach.
            _defaultInstance = new ViewModelFactory(container, activateViewCommand, deactivateViewCommand);
            _defaultInstance.MainViewModelInstance = mainViewModel;
        }

        /// <summary>
        /// Adds nothing beyond the base rule.
        /// </summary>
        protected override void ApplyRule(IAppDataModel viewModel)
        {            
            base.ApplyRule(viewModel);
        }        
    }
}
