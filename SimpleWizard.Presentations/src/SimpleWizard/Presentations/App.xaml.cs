using System.ComponentModel.Composition.Hosting;
using System.Threading;
using System.Windows;
using Lorsalix.App.Common;
using Lorsalix.App.UI.WPF.Helper;
using SimpleWizard.Applications.Controllers;
using SimpleWizard.Applications.Views;

namespace SimpleWizard.Presentations
{
    /// <summary>
    /// The start: composes the parts of Lorsalix.App, SimpleWizard.Applications, this assembly and
    /// Mode3serial, then hands over to the application controller. The process ends when the main
    /// window closes.
    /// </summary>
    public partial class App : Application
    {
        #region Fields
        private CompositionContainer _Container;
        private IApplicationController _Controller;
        #endregion

        #region Methods
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Read by the command helpers and the collections that marshal to the UI thread.
            ThreadContextHelper.UserInterfaceContext = SynchronizationContext.Current;

            if (!CompositionHelper.InitialiseContainer(new[] { typeof(CompositionHelper), typeof(IApplicationController), typeof(App), typeof(Mode3serial.PSmodethree) }, out _Container))
            {
                Shutdown();
                return;
            }

            _Controller = _Container.GetExportedValue<IApplicationController>();
            _Controller.Initialise();

            // The view is shared, so this is the window the main view model shows.
            MainWindow = (Window)_Container.GetExportedValue<IMainView>();
            MainWindow.Closed += (sender, args) => Shutdown();

            _Controller.Run();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_Controller != null)
            {
                _Controller.Shutdown();
            }

            if (_Container != null)
            {
                _Container.Dispose();
            }

            base.OnExit(e);
        }
        #endregion
    }
}
