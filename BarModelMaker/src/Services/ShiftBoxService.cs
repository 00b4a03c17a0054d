/*
 * Presents the shift-box dialog modally above the owner window and, on acceptance, copies the
 * statement its view model formatted into Code.
 */
using System.Windows;
using BarModel;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;

namespace BarModelMaker.Services
{
    public class ShiftBoxService : IShiftBoxService, IEditStatementService
    {
        public string Code { get; private set; }

        public bool? ShowDialog(BMModel model, Window owner)
        {
            ShiftBoxViewModel viewModel = new ShiftBoxViewModel(model);

            ShiftBoxDialog dlg = new ShiftBoxDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            // Code is written once, after the dialog closes, so it never reflects edits while the
            // dialog is still open.
            if (retVal.HasValue && retVal.Value)
            {
                Code = viewModel.Code;
            }

            return retVal;
        }
    }
}
