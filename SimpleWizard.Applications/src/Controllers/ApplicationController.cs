/*
 * Composition-exported controller that runs the application's startup. The constructor rejects
 * null arguments. Initialise sets up the shared UI services in a fixed order and finally
 * initialises the main view model. Run then shows the main view. Shutdown does nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Lorsalix.App.Common;
using Lorsalix.App.UI.WPF.Helper;
using NLog;
using SimpleWizard.Applications.Common;
using SimpleWizard.Applications.ViewModels;

namespace SimpleWizard.Applications.Controllers
{
    [Export(typeof(IApplicationController))]
    public class ApplicationController : System.Waf.Applications.Controller, IApplicationController
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly CompositionContainer _Container;

        private readonly MainViewModel _MainViewModel;

        [ImportingConstructor]
        public ApplicationController(CompositionContainer container,
            MainViewModel mainViewModel)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (mainViewModel == null)
            {
                throw new ArgumentNullException("mainViewModel");
            }

            _Container = container;
            _MainViewModel = mainViewModel;
        }

        public void Initialise()
        {
            logger.Debug("SimpleWizard started");

            // Command helpers get the UI thread context before anything else can create commands.
            CommandHelper.Initialise(ThreadContextHelper.UserInterfaceContext);

            // The message service takes the main view, so dialogs it shows have that view
            // available as their owner.
            Lorsalix.App.UI.Helper.MessageServiceHelper.Initialise(_MainViewModel.View, _Container);            
          
            Lorsalix.App.UI.Helper.FileSelectionServiceHelper.Initialise(_Container);

            ObjectComposer.DefaultInstance = new ObjectComposer(_Container);

            // Set before _MainViewModel.Initialise, so any code that reads
            // ViewModelFactory.DefaultInstance during that call finds it instead of getting an
            // AppException. No activate or deactivate commands are passed, so both stay null.
            ViewModelFactory.Initialise(_MainViewModel, _Container, null,null);
            _MainViewModel.Initialise();
        }

        public void Run()
        {
            _MainViewModel.Show();
        }

        public void Shutdown()
        {
        }                       
    }
}
