/*
 * Shows the add-bar dialog over a new view model of the model, owned by the given window, and
 * returns the dialog's result.
 */
using System.Windows;
using BarModel;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;

namespace BarModelMaker.Services
{
    public class AddBarService : IAddBarService, IEditStatementService
    {
        public string Code { get; private set; }

        public bool? ShowDialog(BMModel model, Window owner)
        {
            AddBarViewModel viewModel = new AddBarViewModel(model);

            AddBarDialog dlg = new AddBarDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            // Code is set only on OK; after Cancel it keeps whatever an earlier call left.
            if (retVal.HasValue && retVal.Value)
            {
                Code = viewModel.Code;
            }

            return retVal;
        }
    }
}
