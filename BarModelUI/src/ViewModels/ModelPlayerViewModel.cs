/*
 * Drives step-by-step playback of a bar model program. It holds one execution engine, a plotter
 * and a text editor. PlayModel loads source into the engine, subscribes to ModelChanged and starts
 * the animation. Each change redraws the plotter and rewrites the editor to show the program up to
 * the current statement. Navigation commands are enabled only while the engine is not animating,
 * and Close undoes the subscription and clears both views.
 */
using BarModel;
using BarModelUI.Views;
using CoreMVVM.Commands;
using CoreMVVM.ViewModels;
using ICSharpCode.AvalonEdit;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;

namespace BarModelUI.ViewModels
{
  public class ModelPlayerViewModel : ViewModelBase
  {
    private UserControl m_playerView;
    private ModelPlotter m_plotter;
    private TextEditor m_bmlEditor;
    /// <summary>
    /// This one engine serves every PlayModel call and every command on this view model.
    /// </summary>
    private BMExecutionEngine m_executionEngine = new BMExecutionEngine();

    public ModelPlayerViewModel(UserControl playerView, ModelPlotter plotter, TextEditor editor) {
      m_playerView = playerView;
      m_plotter = plotter;
      m_bmlEditor = editor;
    }

    #region Properties/Fields

    public IMainWindowViewModel MainViewModel { get; set; }

    /// <summary>
    /// Line and Column report the editor caret, which OnModelChanged moves to the end of the shown
    /// text.
    /// </summary>
    public int Line { get { return m_bmlEditor.TextArea.Caret.Position.Line; } }

    public int Column { get { return m_bmlEditor.TextArea.Caret.Position.Column; } }


    /// <summary>
    /// PlotterSettings is static, so this setting is shared with every view that reads it, such as
    /// BarView when it builds box numbers. The current model is redrawn at once so the change shows
    /// without stepping.
    /// </summary>
    public bool ShowBoxNumbers {
      get { return PlotterSettings.ShowBoxNumbers; }
      set {
        PlotterSettings.ShowBoxNumbers = value;
        m_plotter.RedrawModel(m_executionEngine.Model);
        OnPropertyChanged("ShowBoxNumbers");
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The ModelChanged handler added here is removed only in Close.
    /// </summary>
    public void PlayModel(string source) {
      m_executionEngine.Initialize(source);
      m_executionEngine.ModelChanged += OnModelChanged;
      m_executionEngine.StartAnimation(PlotterSettings.AnimationInterval);
    }

    private void OnModelChanged(object sender, System.EventArgs e) {
      // Redraw the plotter
      m_plotter.RedrawModel(m_executionEngine.Model);

      // Rewrite up until the current line of BML
      StringBuilder bml = new StringBuilder();
      // Shows lines from the start through the current statement's line. Blank lines are shown but
      // not counted as statements, as BMGSvgWriter.WriteCode counts them; the line count bounds it
      // so it never reads past the end.
      int statement = -1;
      // For example, with lines "a", "", "b", "c" and CurrentLine 1, the loop appends "a", then
      // "", then "b" (statement becomes 1) and stops before "c". Lines are trimmed, so indentation
      // is not shown.
      for(int i = 0; statement < m_executionEngine.CurrentLine && i < m_executionEngine.Lines.Length; ++i) {
        string line = m_executionEngine.Lines[i].Trim();
        if(line.Length > 0) {
          ++statement;
        }
        bml.AppendLine(line);
      }

      m_bmlEditor.Text = bml.ToString();
      // The text ends with a line break, so LineCount places the caret on the empty line after the
      // current statement.
      m_bmlEditor.TextArea.Caret.Position = new ICSharpCode.AvalonEdit.TextViewPosition(m_bmlEditor.LineCount, 0);
      m_bmlEditor.ScrollToEnd();

      System.Windows.Input.FocusManager.SetFocusedElement(m_playerView, m_bmlEditor);
      // Whether each command can run depends on the engine's step position and IsPlaying, so WPF
      // is asked to re-query CanExecute after every model change.
      CommandManager.InvalidateRequerySuggested();
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each command is created on the first read of its property and cached.
    /// </summary>
    private DelegateCommand m_FirstCommand;
    public ICommand FirstCommand {
      get {
        if(m_FirstCommand == null) {
          m_FirstCommand = new DelegateCommand(GoFirst, CanGoFirst);
        }
        return m_FirstCommand;
      }
    }

    private DelegateCommand m_NextCommand;
    public ICommand NextCommand {
      get {
        if(m_NextCommand == null) {
          m_NextCommand = new DelegateCommand(GoNext, CanGoNext);
        }
        return m_NextCommand;
      }
    }

    private DelegateCommand m_BackCommand;
    public ICommand BackCommand {
      get {
        if (m_BackCommand == null) {
          m_BackCommand = new DelegateCommand(GoBack, CanGoBack);
        }
        return m_BackCommand;
      }
    }

    private DelegateCommand m_LastCommand;
    public ICommand LastCommand {
      get {
        if (m_LastCommand == null) {
          m_LastCommand = new DelegateCommand(GoLast, CanGoLast);
        }
        return m_LastCommand;
      }
    }

    private DelegateCommand m_PlayCommand;
    public ICommand PlayCommand {
      get {
        if (m_PlayCommand == null) {
          m_PlayCommand = new DelegateCommand(Play, CanPlay);
        }
        return m_PlayCommand;
      }
    }

    private DelegateCommand m_PauseCommand;
    public ICommand PauseCommand {
      get {
        if (m_PauseCommand == null) {
          m_PauseCommand = new DelegateCommand(Pause, CanPause);
        }
        return m_PauseCommand;
      }
    }

    private DelegateCommand m_CloseCommand;
    public ICommand CloseCommand {
      get {
        if (m_CloseCommand == null) {
          m_CloseCommand = new DelegateCommand(Close, CanClose);
        }
        return m_CloseCommand;
      }
    }

    #region CommandHanlders

    /// <summary>
    /// Every navigation check also requires that no animation is running.
    /// </summary>
    private bool CanGoFirst() {
      return m_executionEngine.CanStepBack() && !m_executionEngine.IsPlaying;
    }

    /// <summary>
    /// Reset is followed by one step, so the view lands on the first statement's result rather than
    /// the reset state.
    /// </summary>
    private void GoFirst() {
      m_executionEngine.Reset();
      GoNext();
    }

    private bool CanGoNext() {
      return m_executionEngine.CanStep() && !m_executionEngine.IsPlaying;
    }

    private void GoNext() {
      m_executionEngine.Step();
    }

    private bool CanGoBack() {
      return m_executionEngine.CanStepBack() && !m_executionEngine.IsPlaying;
    }

    private void GoBack() {
      m_executionEngine.StepBack();
    }

    private bool CanGoLast() {
      return m_executionEngine.CanStep() && !m_executionEngine.IsPlaying;
    }

    /// <summary>
    /// Reset then Run replays the whole program to its end.
    /// </summary>
    private void GoLast() {
      m_executionEngine.Reset();
      m_executionEngine.Run();
    }

    private bool CanPlay() {
      return !m_executionEngine.IsPlaying;
    }

    private void Play() {
      m_executionEngine.StartAnimation(PlotterSettings.AnimationInterval);
    }

    private bool CanPause() {
      return m_executionEngine.IsPlaying;
    }

    private void Pause() {
      m_executionEngine.PauseAnimation();
    }

    private bool CanClose() {
      return true;
    }

    private void Close() {
      // The handler is detached first, so a later ModelChanged cannot refill the editor or plotter
      // after they are cleared. MainViewModel must be set before this runs.
      m_executionEngine.ModelChanged -= OnModelChanged;
      m_bmlEditor.Clear();
      m_plotter.Clear();
      MainViewModel.CloseModelPlayer();
    }
    #endregion CommandHandlers

    #endregion Commands
  }
}
