/*
 * Shows a modal prompt through the injected UserPromptViewModel and returns the text the user
 * entered. Prompt(message) uses the MainWindow property as the owner. Prompt(owner, message)
 * returns null when the view model is missing or the user cancelled.
 */
using System.ComponentModel.Composition;

using Lorsalix.App.UI.Common;
using Lorsalix.App.UI.WPF.ViewModels;

using SimpleWizard.Applications.Views;
using SimpleWizard.Applications.Common;

namespace SimpleWizard.Applications.Service
{
    public class PromptMessageService : IPromptMessageService
    {
        private readonly UserPromptViewModel _UserPromptVm;


        #region Constructor

        [ImportingConstructor]
        public PromptMessageService(UserPromptViewModel userPromptViewModel)
        {
            _UserPromptVm = userPromptViewModel;
        }

        #endregion


        #region IPromptMessageService Members

        public object MainWindow
        {
            get;
            set;
        }

        public string Prompt(string message)
        {
            return Prompt(MainWindow, message);
        }


        public string Prompt(object owner, string message)
        {
            if (_UserPromptVm != null)
            {
                _UserPromptVm.Message = message;
                // IsUserCancelled and Answer are read only after ShowDialog returns. One view
                // model instance serves every call, so these values always belong to the latest
                // prompt.
                _UserPromptVm.ShowDialog(owner);

                if (_UserPromptVm.IsUserCancelled)
                    return null;

                return _UserPromptVm.Answer;
            }

            return null;
        }

        #endregion
    }
}
