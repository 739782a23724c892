namespace Lorsalix.App.UI.Common
{
    public class FileSelectionResult
    {
        #region #Constructors (1)
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSelectionResult" /> class.
        /// </summary>
        public FileSelectionResult()
        {
            // Starts unsuccessful so that a dialog that is closed without a choice reports
            // failure.
            this.SelectionSuccessful = false;
        }
        #endregion #Constructors

        #region #Properties (2)
        public bool SelectionSuccessful { get; set; }

        public string SelectedPath { get; set; }
        #endregion #Properties
    }
}
