using Lorsalix.App.Common;

namespace SimpleWizard.Applications.Controllers
{
    /// <summary>
    /// Interface for the core application controller.
    /// </summary>
    public interface IApplicationController
    {
        /// <summary>
        /// Initiliases the application controller and setup the application stucture.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Runs the application.
        /// </summary>
        void Run();

        /// <summary>
        /// Shutsdown the application.
        /// </summary>
        void Shutdown();
        
    }
}
