/*
 * Opens the update-box dialog as a modal child of the owner window. When the dialog returns true
 * it keeps the view model's formatted statement in Code, and it returns the dialog result
 * unchanged.
 */
using System.Windows;
using BarModel;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;

namespace BarModelMaker.Services
{
    public class UpdateBoxService : IUpdateBoxService, IEditStatementService
    {
        public string Code { get; private set; }

        public bool? ShowDialog(BMModel model, Window owner)
        {
            UpdateBoxViewModel viewModel = new UpdateBoxViewModel(model);

            UpdateBoxDialog dlg = new UpdateBoxDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            if (retVal.HasValue && retVal.Value)
            {
                Code = viewModel.Code;
            }

            return retVal;
        }
    }
}
