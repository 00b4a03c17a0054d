/*
 * Runs the additive-constraint dialog as a modal child of the owner window. Once it returns true,
 * it keeps the view model's generated statement in Code for the caller to read.
 */
using System.Windows;
using BarModel;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;

namespace BarModelMaker.Services
{
    public class AdditiveConstraintService : IAdditiveConstraintService, IEditStatementService
    {
        public string Code { get; private set; }

        public bool? ShowDialog(BMModel model, Window owner)
        {
            AdditiveConstraintViewModel viewModel = new AdditiveConstraintViewModel(model);

            AdditiveConstraintDialog dlg = new AdditiveConstraintDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            // Only an accepted dialog updates Code; cancelling or closing keeps the previous
            // value.
            if (retVal.HasValue && retVal.Value)
            {
                Code = viewModel.Code;
            }

            return retVal;
        }
    }
}
