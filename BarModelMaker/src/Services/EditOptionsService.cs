/*
 * Shows the options dialog modally over the owner window. Only when it returns true does it copy
 * every edited value from the view model into the static PlotterSettings and then save the
 * options. Cancelling leaves PlotterSettings and the stored options untouched.
 */
using System.Windows;
using BarModelMaker.Services.Interfaces;
using BarModelMaker.ViewModels;
using BarModelMaker.Dialogs;
using BarModelUI;
using System.IO.IsolatedStorage;

namespace BarModelMaker.Services
{
    public class EditOptionsService : IEditOptionsService
    {
        public bool? ShowDialog(Window owner)
        {
            OptionsViewModel viewModel = new OptionsViewModel();

            OptionsDialog dlg = new OptionsDialog(viewModel);
            dlg.Owner = owner;

            bool? retVal = dlg.ShowDialog();

            if (retVal.HasValue && retVal.Value)
            {
                PlotterSettings.BoxHeight = viewModel.BoxHeight;
                PlotterSettings.BoxFillColor = viewModel.BoxFillColor;
                PlotterSettings.BoxStrokeColor = viewModel.BoxStrokeColor;
                PlotterSettings.BoxNumberColor = viewModel.BoxNumberColor;
                PlotterSettings.BoxStrokeWidth = viewModel.BoxStrokeWidth;
                // The dash pattern is updated in place: position 0 takes the dash length and
                // position 1 the gap length.
                PlotterSettings.BoxStrokeDashArray[0] = viewModel.BoxStrokeDashOn;
                PlotterSettings.BoxStrokeDashArray[1] = viewModel.BoxStrokeDashOff;

                PlotterSettings.MarkerHeightRatio = viewModel.MarkerHeightRatio;
                PlotterSettings.BarGap = viewModel.BarMargin;
                PlotterSettings.TitleBarGap = viewModel.TitleBarMargin;
                
                // Font families are stored by their Source name string rather than as FontFamily
                // objects.
                PlotterSettings.TitleFontFamily = viewModel.TitleFontFamily.Source;
                PlotterSettings.TitleFontSize = viewModel.TitleFontSize;
 
                PlotterSettings.LabelFontFamily = viewModel.LabelFontFamily.Source;
                PlotterSettings.LabelFontSize = viewModel.LabelFontSize;
                // The dialog edits the brace width but the plotter keeps a radius, so the value is
                // halved: a width of 12 becomes a radius of 6.
                PlotterSettings.LabelBraceRadius = viewModel.LabelBraceWidth / 2.0;

                PlotterSettings.LabelStrokeWidth = viewModel.LabelStrokeWidth;

                PlotterSettings.BoxLabelGap = viewModel.BoxLabelMargin;
                PlotterSettings.BraceTextGap = viewModel.BraceTextMargin;
                PlotterSettings.SideLabelGap = viewModel.SideLabelMargin;

                PlotterSettings.AnimationInterval = viewModel.AnimationInterval;
                // Saving comes after all settings are assigned, so the saved options include every
                // value above.
                ApplicationOptions.SaveOptions();
            }

            return retVal;
        }
    }
}
