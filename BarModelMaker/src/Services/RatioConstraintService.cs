/*
 * Builds a ratio-constraint view model over the model and shows its dialog modally under the owner
 * window. After a true result it stores the view model's statement text in Code.
 */
using System.Windows;
using BarModel;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;

namespace BarModelMaker.Services
{
    public class RatioConstraintService : IRatioConstraintService, IEditStatementService
    {
        public string Code { get; private set; }

        public bool? ShowDialog(BMModel model, Window owner)
        {
            RatioConstraintViewModel viewModel = new RatioConstraintViewModel(model);

            RatioConstraintDialog dlg = new RatioConstraintDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            // Callers should read Code only after a true return; otherwise it holds an earlier
            // statement or null.
            if (retVal.HasValue && retVal.Value)
            {
                Code = viewModel.Code;
            }

            return retVal;
        }
    }
}
