/*
 * Opens the side-label dialog modally over the owner window, using a view model built from the
 * model, and on a true result copies the statement text that view model produced into Code.
 */
using System.Windows;
using BarModel;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;

namespace BarModelMaker.Services
{
    public class AddSideLabelService : IAddSideLabelService, IEditStatementService
    {
        public string Code { get; private set; }

        public bool? ShowDialog(BMModel model, Window owner)
        {
            AddSideLabelViewModel viewModel = new AddSideLabelViewModel(model);

            AddSideLabelDialog dlg = new AddSideLabelDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            // A false or null result leaves Code as it was.
            if (retVal.HasValue && retVal.Value)
            {
                Code = viewModel.Code;
            }

            return retVal;
        }
    }
}
