using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CoreMVVM.Commands;
using CoreMVVM.ViewModels;
using ICSharpCode.AvalonEdit;
using BarModelMaker.Services.Interfaces;
using BarModelUI;
using BarModelUI.Views;
using BarModelUI.ViewModels;
using BarModel;
using BarModel.Bml;

namespace BarModelMaker.ViewModels
{
	/// <summary>
	/// Represents the model editor.
	/// </summary>
	public class ModelEditorViewModel : ViewModelBase
	{
		#region Attributes

		// Attributes
		private UserControl m_editorView;
		private ModelPlotter m_plotter;
		private TextEditor m_bmlEditor;
		private List<System.Exception > m_errors;

		// Commands
		private DelegateCommand m_AddBarCommand;
		private DelegateCommand m_AddBoxCommand;
		private DelegateCommand m_AddBoxLabelCommand;
		private DelegateCommand m_AddSideLabelCommand;
		private DelegateCommand m_CutBoxCommand;
        private DelegateCommand m_ShiftBoxCommand;
		private DelegateCommand m_UpdateBoxCommand;
		private DelegateCommand m_RatioConstraintCommand;
        private DelegateCommand m_AdditiveConstraintCommand;
		private DelegateCommand m_RedrawModelCommand;
		private DelegateCommand m_PlayModelCommand;

		#endregion

		/// <summary>
		/// Event raised when the Line and Column properties change.
		/// </summary>
		public event EventHandler TextEditorCaretPositionChanged;

		/// <summary>
		/// Represents the model editor.
		/// </summary>
		public ModelEditorViewModel(UserControl editorView, ModelPlotter plotter, TextEditor editor)
		{
			m_editorView = editorView;
			m_plotter = plotter;
			m_bmlEditor = editor;

			// The engine field is initialized before this constructor body runs, so subscribing
			// here is valid. OnModelChanged calls MainViewModel, so MainViewModel must be set
			// before any run raises ModelChanged.
			m_executionEngine.ModelChanged += this.OnModelChanged;

			// Typing does not redraw on every change. Redraws come from a blank buffer, from
			// Return with only whitespace after the caret, or from the redraw command.
			editor.TextChanged += this.Editor_TextChanged;
			editor.TextArea.KeyUp += this.Editor_KeyUp;
			editor.TextArea.Caret.PositionChanged += this.Caret_PositionChanged;
		}

		/// <summary>
		/// The execution engine object.
		/// </summary>
		private BMExecutionEngine m_executionEngine = new BMExecutionEngine();

		#region Properties

		/// <summary>
		/// The main view model object.
		/// </summary>
		public IMainWindowViewModel MainViewModel { get; set; }

		/// <summary>
		/// The bar model.
		/// </summary>
		public BMModel Model
		{
			// After a failed Initialize this can still hold bars, which RedrawModel then draws
			// anyway.
			get { return this.m_executionEngine.Model; }
		}

		/// <summary>
		/// The source code.
		/// </summary>
		public string SourceCode
		{
			get
			{
				return this.m_bmlEditor.Text;
			}
			set
			{
				// Assigning the text also raises TextChanged. When the new text is blank, that
				// handler redraws once and the next line redraws again.
				this.m_bmlEditor.Text = value;
				// Every dialog appends through this setter, so each accepted statement is parsed
				// and drawn at once.
				this.RedrawModel();
			}
		}

		/// <summary>
		/// The list of model errors.
		/// </summary>
		public List<System.Exception > Errors
		{
			get { return this.m_errors; }
			// Change notification is raised even when the same list is assigned again. This is how
			// the bound error view sees the shared empty list and then the engine's list.
			set { this.m_errors = value; this.OnPropertyChanged("Errors"); }
		}

		/// <summary>
		/// The text editor's caret line.
		/// </summary>
		public int Line
		{
			get
			{
				return this.m_bmlEditor.TextArea.Caret.Position.Line;
			}
		}

		/// <summary>
		/// The text editor's caret column.
		/// </summary>
		public int Column
		{
			get
			{
				return this.m_bmlEditor.TextArea.Caret.Position.Column;
			}
		}

		/// <summary>
		/// Whether to show the box numbers.
		/// </summary>
		public bool ShowBoxNumbers
		{
			get
			{
				return PlotterSettings.ShowBoxNumbers;
			}
			set
			{
				PlotterSettings.ShowBoxNumbers = value;
                // Only the drawing is refreshed from the current model. The source is not run
                // again, so the toggle costs no re-execution.
                this.m_plotter.RedrawModel(this.m_executionEngine.Model);
				this.OnPropertyChanged("ShowBoxNumbers");
			}
		}

		#endregion

		/// <summary>
		/// Clears the model editor and plotter.
		/// </summary>
		public void Clear()
		{
			// Setting the text already redraws. The engine is then initialized with empty text,
			// and the plotter is cleared last so nothing from that redraw stays on screen.
			this.SourceCode = "";
			this.m_executionEngine.Initialize(this.SourceCode);
			this.m_plotter.Clear();
		}

		#region Command methods and conditions

		/// <summary>
		/// The command performed when the "add bar" button is clicked.
		/// </summary>
		public ICommand AddBarCommand
		{
			get
			{
				if (this.m_AddBarCommand == null)
				{
					this.m_AddBarCommand = new DelegateCommand(this.AddBar, this.CanAddBar);
				}

				return this.m_AddBarCommand;
			}
		}

		/// <summary>
		/// The command performed when the "add box" button is clicked.
		/// </summary>
		public ICommand AddBoxCommand
		{
			get
			{
				if (this.m_AddBoxCommand == null)
				{
					this.m_AddBoxCommand = new DelegateCommand(this.AddBox, this.CanAddBox);
				}

				return this.m_AddBoxCommand;
			}
		}

		/// <summary>
		/// The command performed when the "add box label" button is clicked.
		/// </summary>
		public ICommand AddBoxLabelCommand
		{
			get
			{
				if (this.m_AddBoxLabelCommand == null)
				{
					this.m_AddBoxLabelCommand = new DelegateCommand(this.AddBoxLabel, this.CanAddBoxLabel);
				}

				return this.m_AddBoxLabelCommand;
			}
		}

		/// <summary>
		/// The command performed when the "add side label" button is clicked.
		/// </summary>
		public ICommand AddSideLabelCommand
		{
			get
			{
				if (this.m_AddSideLabelCommand == null)
				{
					this.m_AddSideLabelCommand = new DelegateCommand(this.AddSideLabel, this.CanAddSideLabel);
				}

				return this.m_AddSideLabelCommand;
			}
		}

		/// <summary>
		/// The command performed when the "cut box" button is clicked.
		/// </summary>
		public ICommand CutBoxCommand
		{
			get
			{
				if (this.m_CutBoxCommand == null)
				{
					this.m_CutBoxCommand = new DelegateCommand(this.CutBox, this.CanCutBox);
				}

				return this.m_CutBoxCommand;
			}
		}

        /// <summary>
        /// The command performed when the "shift box" button is clicked.
        /// </summary>
        public ICommand ShiftBoxCommand
        {
            get
            {
                if (this.m_ShiftBoxCommand == null)
                {
                    this.m_ShiftBoxCommand = new DelegateCommand(this.ShiftBox, this.CanShiftBox);
                }

                return this.m_ShiftBoxCommand;
            }
        }

		/// <summary>
		/// The command performed when the "update box" button is clicked.
		/// </summary>
		public ICommand UpdateBoxCommand
		{
			get
			{
				if (this.m_UpdateBoxCommand == null)
				{
					this.m_UpdateBoxCommand = new DelegateCommand(this.UpdateBox, this.CanUpdateBox);
				}

				return this.m_UpdateBoxCommand;
			}
		}

		/// <summary>
		/// The command performed when the "ratio" button is clicked.
		/// </summary>
		public ICommand RatioConstraintCommand
		{
			get
			{
				if (this.m_RatioConstraintCommand == null)
				{
					this.m_RatioConstraintCommand = new DelegateCommand(this.SetRatioConstraint, this.CanSetRatioConstaint);
				}

				return this.m_RatioConstraintCommand;
			}
		}

        /// <summary>
        /// The command performed when the "additive" button is clicked.
        /// </summary>
        public ICommand AdditiveConstraintCommand
        {
            get
            {
                if (this.m_AdditiveConstraintCommand == null)
                {
                    this.m_AdditiveConstraintCommand = new DelegateCommand(this.SetAdditiveConstraint, this.CanSetAdditiveConstraint);
                }

                return this.m_AdditiveConstraintCommand;
            }
        }

		/// <summary>
		/// The command performed when the "redraw" button is clicked.
		/// </summary>
		public ICommand RedrawModelCommand
		{
			get
			{
				if (this.m_RedrawModelCommand == null)
				{
					this.m_RedrawModelCommand = new DelegateCommand(this.RedrawModel, this.CanRedrawModel);
				}

				return this.m_RedrawModelCommand;
			}
		}

		/// <summary>
		/// The command performed when the "play" button is clicked.
		/// </summary>
		public ICommand PlayModelCommand
		{
			get
			{
				if (this.m_PlayModelCommand == null)
				{
					this.m_PlayModelCommand = new DelegateCommand(this.PlayModel, this.CanPlayModel);
				}

				return this.m_PlayModelCommand;
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// The event handler that is called when the text in the editor is changed.
		/// </summary>
		private void Editor_TextChanged(object sender, EventArgs e)
		{
			// Whitespace-only text counts as empty. Any other edit is drawn only on Return at the
			// end of the text or through the redraw command.
			if (string.IsNullOrEmpty(this.m_bmlEditor.Text.Trim()))
			{
				this.RedrawModel();
			}
		}

		/// <summary>
		/// The event handler that is called when a text key is up.
		/// </summary>
		private void Editor_KeyUp(object sender, KeyEventArgs e)
		{
			// Automatically redraw the model when the caret is at the end and there is no text after the caret
			if (e.Key == Key.Return && this.IsCaretInLastLine())
			{
				this.RedrawModel();
			}
		}

		/// <summary>
		/// Returns whether the text editor's caret is in the last line.
		/// </summary>
		/// <returns></returns>
		private bool IsCaretInLastLine()
		{
			// "Last line" here means only whitespace follows the caret. When CaretOffset equals
			// the text length, Substring returns "", so the caret at the very end counts.
			return string.IsNullOrEmpty(this.m_bmlEditor.Text.Substring(this.m_bmlEditor.CaretOffset).Trim());
		}

		#region Add Bar

		/// <summary>
		/// Whether the "add bar" command can be performed.
		/// </summary>
		private bool CanAddBar()
		{
			return true;
		}

		/// <summary>
		/// Displays a dialog box to add a bar.
		/// </summary>
		private void AddBar()
		{
			var service = this.GetService<IAddBarService>();
			// Only an explicit true result appends code. A cancelled or otherwise closed dialog
			// leaves the source unchanged.
			if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
			{
				// The trailing newline keeps the next appended statement off this line.
				this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
			}
		}

		#endregion

		#region Add Box

		/// <summary>
		/// Whether the "add box" command can be performed.
		/// </summary>
		private bool CanAddBox()
		{
			// A box can only be placed in an existing bar.
			return this.Model.Bars.Count > 0;
		}

		/// <summary>
		/// Displays a dialog box to add a box.
		/// </summary>
		private void AddBox()
		{
			var service = this.GetService<IAddBoxService>();
			if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
			{
				this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
			}
		}

		#endregion

		#region Add Box Label

		/// <summary>
		/// Whether the "add box label" command can be performed.
		/// </summary>
		private bool CanAddBoxLabel()
		{
			// A label needs at least one box somewhere in the model.
			return this.HasBoxesMoreThan(0);
		}

		/// <summary>
		/// Displays a dialog box to add a box label.
		/// </summary>
		private void AddBoxLabel()
		{
			var service = this.GetService<IAddBoxLabelService>();
			if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
			{
				this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
			}
		}

		#endregion

		#region Add Side Label

		/// <summary>
		/// Whether the "add side label" command can be performed.
		/// </summary>
		private bool CanAddSideLabel()
		{
			return this.Model.Bars.Count > 0;
		}

		/// <summary>
		/// Displays a dialog box to add a side label.
		/// </summary>
		private void AddSideLabel()
		{
			var service = this.GetService<IAddSideLabelService>();
			if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
			{
				this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
			}
		}

		#endregion

		#region Cut Box

		/// <summary>
		/// Whether the "cut box" command can be performed.
		/// </summary>
		private bool CanCutBox()
		{
			return this.HasBoxesMoreThan(0);
		}

		/// <summary>
		/// Displays a dialog box to cut a box.
		/// </summary>
		private void CutBox()
		{
			var service = this.GetService<ICutBoxService>();
			if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
			{
				this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
			}
		}

		#endregion

        #region Shift Box

        /// <summary>
        /// Whether the "shift box" command can be performed.
        /// </summary>
        private bool CanShiftBox()
        {
            // A shift needs at least two bars and at least one box.
            return this.Model.Bars.Count > 1 && this.HasBoxesMoreThan(0);
        }

        /// <summary>
        /// Displays a dialog box to shift a box.
        /// </summary>
        private void ShiftBox()
        {
            var service = this.GetService<IShiftBoxService>();
            if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
            {
                this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
            }
        }

        #endregion

		#region Update Box

		/// <summary>
		/// Whether the "update box" command can be performed.
		/// </summary>
		private bool CanUpdateBox()
		{
			// At least one box implies at least one bar, so the first check never decides the
			// result on its own.
			return this.Model.Bars.Count > 0 && this.HasBoxesMoreThan(0);
		}

		/// <summary>
		/// Displays a dialog box to update a box.
		/// </summary>
		private void UpdateBox()
		{
			var service = this.GetService<IUpdateBoxService>();
			if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
			{
				this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
			}
		}

		#endregion

		#region Ratio Constraint

		/// <summary>
		/// Whether the "ratio constraint" command can be performed.
		/// </summary>
		private bool CanSetRatioConstaint()
		{
			// A ratio needs two or more boxes in total, counted across all bars, not per bar.
			return this.HasBoxesMoreThan(1);
		}

		/// <summary>
		/// Displays a dialog box to add a ratio constraint.
		/// </summary>
		private void SetRatioConstraint()
		{
			var service = this.GetService<IRatioConstraintService>();
			if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
			{
				this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
			}
		}

        /// <summary>
        /// Whether the "Additive constraint" command can be performed.
        /// </summary>
        private bool CanSetAdditiveConstraint()
        {
            // A sum constraint has the same rule as a ratio: two or more boxes across all bars.
            return this.HasBoxesMoreThan(1);
        }

        /// <summary>
        /// Displays a dialog box to add a additive constraint.
        /// </summary>
        private void SetAdditiveConstraint()
        {
            var service = this.GetService<IAdditiveConstraintService>();
            if (service.ShowDialog(this.Model, Window.GetWindow(this.m_editorView)) == true)
            {
                this.SourceCode = this.SourceCode + service.Code + System.Environment.NewLine;
            }
        }

		/// <summary>
		/// Returns whether the model has more than n boxes.
		/// </summary>
		/// <param name="n">Number of boxes</param>
		/// <returns></returns>
		private bool HasBoxesMoreThan(int n)
		{
			// The count is cumulative across bars and stops early once it exceeds n. Example: bars
			// with 1 and 2 boxes and n = 1 give 1, then 3, so the result is true at the second
			// bar. With no bars the result is false.
			int count = 0;

			foreach (var bar in this.Model.Bars)
			{
				count += bar.AtomicBoxes.Count;
				if (count > n)
				{
					return true;
				}
			}

			return false;
		}

		#endregion

		#region Redraw

		/// <summary>
		/// Whether the "redraw" command can be performed.
		/// </summary>
		private bool CanRedrawModel()
		{
			// Whitespace-only text still enables redraw, unlike the blank check in
			// Editor_TextChanged.
			return !string.IsNullOrEmpty(this.m_bmlEditor.Text);
		}

		/// <summary>
		/// Redraws the model in the plotter.
		/// </summary>
		private void RedrawModel()
		{
			// The shared empty list is shown first so earlier errors disappear before the run.
			// That list is static and shared by every instance, so it must never be modified.
			this.Errors = m_noErrors;

			if (this.m_executionEngine.Initialize(this.m_bmlEditor.Text))
			{
				this.m_executionEngine.Run(); // The event inside of the Run function runs the RedrawModel(BMModel) of the model plotter.

				// Run already redrew the model through ModelChanged. This call draws once more
				// after the change notification for Model.
				this.OnPropertyChanged("Model");
				this.m_plotter.RedrawModel(this.m_executionEngine.Model);
			}
            else if (this.m_executionEngine.Model.Bars.Count > 0)
			{
				// When the execution failed, still redraw the model if there are bars.
				this.m_plotter.RedrawModel(this.m_executionEngine.Model);
			}

			// The engine's errors are reported whether or not Initialize succeeded.
			this.Errors = this.m_executionEngine.Errors;

			// Focus goes back to the editor after a dialog or a toolbar click.
			FocusManager.SetFocusedElement(this.m_editorView, this.m_bmlEditor);
			// Every CanExecute check above depends on the model or the editor text. Requerying
			// makes the buttons follow the new model at once.
			CommandManager.InvalidateRequerySuggested();
		}

		#endregion

		#region Play

		/// <summary>
		/// Whether the "play model" command can be performed.
		/// </summary>
		private bool CanPlayModel()
		{
			// Play stays disabled after any error in the last run, even if bars were drawn.
			return this.Model.Bars.Count > 0 && this.m_executionEngine.Errors.Count == 0;
		}

		/// <summary>
		/// Plays the model.
		/// </summary>
		private void PlayModel()
		{
			this.MainViewModel.PlayModel(this.SourceCode);
		}

		#endregion

		#endregion

		/// <summary>
		/// This function is called from the code-behind of the control.
		/// This will set the text editor's caret position.
		/// </summary>
		/// <param name="selectedIndex">Selected error entry</param>
		public void OnErrorSelectionChanged(int selectedIndex)
		{
			// Validate indices
			if (selectedIndex >= 0 && selectedIndex < this.Errors.Count)
			{
				// An index of -1, meaning no selection, is filtered out by the check above.
				var error = this.Errors[selectedIndex];

				// Set caret position
				var ex = error as BmlException;
				// Only BmlException carries a position. Other exceptions in the list leave the
				// caret where it is.
				if (ex != null)
				{
					this.m_bmlEditor.TextArea.Caret.Position = new ICSharpCode.AvalonEdit.TextViewPosition(ex.Line + 1, ex.Column + 1, 0);
					this.m_bmlEditor.ScrollToLine(ex.Line + 1);

					FocusManager.SetFocusedElement(this.m_editorView, this.m_bmlEditor);
				}
			}
		}
		
		#region Callbacks

		/// <summary>
		/// The event handler that is called when the text editor's caret position is changed.
		/// </summary>
		private void Caret_PositionChanged(object sender, EventArgs e)
		{
			if (this.TextEditorCaretPositionChanged != null)
			{
				// The editor's caret is passed on as sender so listeners can read Line and Column
				// from this view model.
				this.TextEditorCaretPositionChanged(sender, e);
			}
		}

		/// <summary>
		/// The event handler that is called when the model is changed.
		/// </summary>
		private void OnModelChanged(object sender, EventArgs e)
		{
			this.m_plotter.RedrawModel(this.m_executionEngine.Model);
			// The plotter is redrawn before the main view model is told of the change.
			this.MainViewModel.OnModelChanged(this.Model);
		}

		#endregion

		/// <summary>
		/// A constant empty error list.
		/// </summary>
		private static List<Exception> m_noErrors = new List<Exception>();
	}
}
