/*
 * Shows the cut-box dialog modally, owned by the given window, and exposes the statement text from
 * its view model through Code when the user accepts.
 */
using System.Windows;
using BarModel;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;

namespace BarModelMaker.Services
{
    public class CutBoxService : ICutBoxService, IEditStatementService
    {
        public string Code { get; private set; }

        public bool? ShowDialog(BMModel model, Window owner)
        {
            CutBoxViewModel viewModel = new CutBoxViewModel(model);

            CutBoxDialog dlg = new CutBoxDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            // A null or false result from ShowDialog skips the copy.
            if (retVal.HasValue && retVal.Value)
            {
                Code = viewModel.Code;
            }

            return retVal;
        }
    }
}
