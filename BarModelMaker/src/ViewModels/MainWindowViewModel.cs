/*
 * Runs the document lifecycle (new, open, save, save as, close, exit) for the source text held by
 * the editor's view model. It tracks a file path and a dirty flag, which together drive the window
 * title. The editor and the model player share the window: PlayModel and CloseModelPlayer swap
 * which one is visible, and Line and Column report the visible one's position. Each action that
 * would discard the text first goes through SaveChanges, and a Cancel result stops it. Dialogs and
 * message boxes come from services registered in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;
using CoreMVVM.ViewModels;
using CoreMVVM.Services;
using CoreMVVM.Commands;
using CoreMVVM.Events;
using BarModelMaker.Services;
using BarModelMaker.Services.Interfaces;
using BarModel;
using BarModel.GraphicModel;
using BarModelMaker.Views;
using BarModelUI.Views;
using BarModelUI.ViewModels;

namespace BarModelMaker.ViewModels
{
    public class MainWindowViewModel : ViewModelBase, IMainWindowViewModel
    {
        // Methods
        public MainWindowViewModel(Window window, BarModelEditor modelEditor, ModelPlayer modelPlayer, RecentFileList mru)
        {
            m_window = window;
            m_modelEditor = modelEditor;
            m_modelPlayer = modelPlayer;
            m_recentFileList = mru;
            modelEditor.ViewModel.MainViewModel = this;
            modelPlayer.ViewModel.MainViewModel = this;
            // Caret moves in the editor are forwarded as Line and Column change notifications.
            modelEditor.ViewModel.TextEditorCaretPositionChanged += OnTextEditorCaretPositionChanged;
            // The document starts untitled and clean. m_isDirty is set directly, and UpdateTitle
            // is called once after, giving the title "Untitled - Bar Model Maker".
            this.FilePath = UNTITLED;
            m_isDirty = false;
            UpdateTitle();
            // Services must be registered before anything calls GetService; every dialog and
            // message box in this class is fetched that way.
            RegisterKnownServiceTypes();
            this.CloseRequest += MainWindowViewModel_CloseRequest;
        }

        //
        // Public Properties
        //
        public int Line
        {
            get
            {
                if (m_modelEditor.Visibility == Visibility.Visible)
                {
                    return m_modelEditor.ViewModel.Line;
                }
                else if (m_modelPlayer.Visibility == Visibility.Visible)
                {
                    return m_modelPlayer.ViewModel.Line;
                }
                else
                {
                    return 1;
                }
            }
        }
        public int Column
        {
            get
            {
                if (m_modelEditor.Visibility == Visibility.Visible)
                {
                    return m_modelEditor.ViewModel.Column;
                }
                else if (m_modelPlayer.Visibility == Visibility.Visible)
                {
                    return m_modelPlayer.ViewModel.Column;
                }
                else
                {
                    return 1;
                }
            }
        }
        private string m_title = "Bar Model Maker";
        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
                OnPropertyChanged("Title");
            }
        }
        private string m_filePath;
        public string FilePath
        {
            get
            {
                return m_filePath;
            }
            set
            {
                m_filePath = value;
                OnPropertyChanged("FilePath");
            }
        }
        public bool IsUntitled
        {
            get
            {
                // The untitled state is a sentinel value of FilePath, not a null path, so
                // returning to it means assigning UNTITLED.
                return (this.FilePath == MainWindowViewModel.UNTITLED);
            }
        }
        private bool m_isDirty;
        public bool IsDirty
        {
            get
            {
                return m_isDirty;
            }
            set
            {
                // Setting the flag rewrites the title, adding or dropping the asterisk, but raises
                // no change event for IsDirty itself.
                m_isDirty = value;
                UpdateTitle();                
            }
        }
        public string FileName
        {
            get
            {
                // An untitled document shows the sentinel text itself; otherwise only the last
                // segment of the path is shown.
                if (this.IsUntitled)
                {
                    return this.FilePath;
                }
                else
                {
                    return Path.GetFileName(this.FilePath);
                }
            }
        }

        //
        // ICommand Members
        //
        public ICommand NewCommand
        {
            get
            {
                // Each command is created on first read and cached, so every later read returns
                // the same instance.
                if (m_newCommand == null)
                {
                    m_newCommand = new DelegateCommand(NewFile);
                }

                return m_newCommand;
            }

        }
        public ICommand OpenCommand
        {
            get
            {
                if (m_openCommand == null)
                {
                    m_openCommand = new DelegateCommand(OpenFile);
                }

                return m_openCommand;
            }

        }
        public ICommand SaveCommand
        {
            get
            {
                if (m_saveCommand == null)
                {
                    // Save is enabled only for non-empty, dirty text; Save As and Close only need
                    // non-empty text.
                    m_saveCommand = new DelegateCommand(SaveFile, CanSaveFile);
                }

                return m_saveCommand;
            }
        }
        public ICommand SaveAsCommand
        {
            get
            {
                if (m_saveAsCommand == null)
                {
                    m_saveAsCommand = new DelegateCommand(SaveFileAs, CanSaveFileAs);
                }

                return m_saveAsCommand;
            }
        }
        public ICommand CloseFileCommand
        {
            get
            {
                if (m_closeFileCommand == null)
                {
                    m_closeFileCommand = new DelegateCommand(CloseFile, CanCloseFile);
                }

                return m_closeFileCommand;
            }
        }
        public ICommand ExitCommand
        {
            get
            {
                if (m_exitCommand == null)
                {
                    m_exitCommand = new DelegateCommand(Exit);
                }

                return m_exitCommand;
            }
        }
        public ICommand OptionsCommand
        {
            get
            {
                if (m_optionsCommand == null)
                {
                    m_optionsCommand = new DelegateCommand(ChangeOptions);
                }

                return m_optionsCommand;
            }

        }
        public ICommand UserManualCommand
        {
            get
            {
                if (m_userManualCommand == null)
                {
                    m_userManualCommand = new DelegateCommand(OpenUserManual);
                }

                return m_userManualCommand;
            }

        }

        public void PlayModel(string source)
        {
            // With the editor hidden, Line and Column switch to reading the player's position.
            m_modelPlayer.Visibility = Visibility.Visible;
            m_modelEditor.Visibility = Visibility.Hidden;
            m_modelPlayer.ViewModel.PlayModel(source);
        }

        public void CloseModelPlayer()
        {
            // Restores the editor, so Line and Column return to the editor's caret.
            m_modelPlayer.Visibility = Visibility.Hidden;
            m_modelEditor.Visibility = Visibility.Visible;
        }

        public void OnModelChanged(BarModel.BMModel model)
        {
            // Any reported model change marks the document dirty, which also refreshes the title.
            this.IsDirty = true;
        }

        #region Private Methods

        private void OnTextEditorCaretPositionChanged(object sender, EventArgs e)
        {
            // Both positions are re-announced together because a caret move can change either.
            OnPropertyChanged("Line");
            OnPropertyChanged("Column");
        }

        /// <summary>
        /// Save the changes if needed.
        /// </summary>
        /// <returns>the user's answer, or null if there was nothing to save</returns>
        public MessageBoxResult? SaveChanges()
        {
            MessageBoxResult? result = null;
            // The prompt appears only when CanSaveFile holds. Otherwise the result stays null and
            // callers go ahead without asking.
            if (this.CanSaveFile())
            {
                IMessageBoxService mbs = this.GetService<IMessageBoxService>();
                result = mbs.Show("Do you want to save the changes?", "BarModelMaker", MessageBoxButton.YesNoCancel);

                if (result == MessageBoxResult.Yes)
                {
                    // When Yes is chosen on an untitled document, SaveFile shows a dialog.
                    // Cancelling that dialog (or a failed write) leaves the document dirty, which
                    // counts as Cancel, so the caller keeps the changes.
                    SaveFile();
                    if (this.IsDirty)
                    {
                        result = MessageBoxResult.Cancel;
                    }
                }
            }

            return result;
        }

        public void OpenFile(string filePath)
        {
            var result = SaveChanges();
            // Yes (already saved), No and null all fall through to loading; only Cancel keeps the
            // current document.
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            _OpenFile(filePath);
        }

        private void NewFile()
        {
            var result = SaveChanges();
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            // The editor is cleared before the path and flag are reset, so the new document ends
            // untitled and clean.
            m_modelEditor.ViewModel.Clear();
            this.FilePath = MainWindowViewModel.UNTITLED;
            this.IsDirty = false;
            UpdateTitle();
        }

        private void OpenFile()
        {
            var result = SaveChanges();
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            // Loading only happens when the dialog returns true; dismissing it leaves the current
            // document as it is.
            var openFileService = this.GetService<IOpenFileService>();
            openFileService.Filter = "BarModel Files (*.bm)|*.bm";
            
            var openFileResult = openFileService.ShowDialog(m_window);
            if (openFileResult.HasValue && openFileResult.Value == true)
            {
                _OpenFile(openFileService.OpenedFileName);
            }
        }

        /// <summary>
        /// An untitled document goes through Save As for .bm. An IOException or a refused write is
        /// caught and shown.
        /// </summary>
        private void SaveFile()
        {
            // Only the two caught exception types are handled here; any other exception from the
            // dialog or the write reaches the caller.
            try
            {

                if (this.IsUntitled)
                {
                    var saveFileservice = this.GetService<ISaveFileService>();
                    saveFileservice.Filter = "BarModel Files (*.bm)|*.bm";
                    var saveFileResult = saveFileservice.ShowDialog(m_window);
                    // If the dialog is dismissed, nothing is written and the document stays
                    // untitled and dirty.
                    if (saveFileResult.HasValue && saveFileResult.Value == true)
                    {
                        _SaveAsBm(saveFileservice.SavedFileName);
                    }
                }
                else
                {
                    _Save();
                }

                UpdateTitle();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                IMessageBoxService mbs = this.GetService<IMessageBoxService>();
                mbs.Show(ex.Message, "BarModelMaker", MessageBoxButton.OK);
            }
        }

        private bool CanSaveFile()
        {
            // Empty source text never counts as something to save, even when the dirty flag is
            // set.
            return (string.IsNullOrEmpty(m_modelEditor.ViewModel.SourceCode) == false && this.IsDirty);
        }

        private void SaveFileAs()
        {
            try
            {
                var saveFileservice = this.GetService<ISaveFileService>();
                // Unlike Save, this dialog offers both BarModel and SVG output.
                saveFileservice.Filter = "BarModel|*.bm|Svg|*.svg";
                var saveFileResult = saveFileservice.ShowDialog(m_window);
                if (saveFileResult.HasValue && saveFileResult.Value == true)
                {
                    // The extension is lowercased, so "A.SVG" still writes SVG; any other
                    // extension writes nothing and reports nothing.
                    string ext = Path.GetExtension(saveFileservice.SavedFileName).ToLower();
                    switch (ext)
                    {
                        case ".bm":
                            // Saving as .bm rebinds the document to the new path and clears the
                            // dirty flag; the .svg export leaves FilePath and IsDirty untouched.
                            _SaveAsBm(saveFileservice.SavedFileName);
                            break;
                        case ".svg":
                            _SaveAsSvg(saveFileservice.SavedFileName);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                IMessageBoxService mbs = this.GetService<IMessageBoxService>();
                mbs.Show(ex.Message, "BarModelMaker", MessageBoxButton.OK);
            }

            return;
        }

        private bool CanSaveFileAs()
        {
            return (string.IsNullOrEmpty(m_modelEditor.ViewModel.SourceCode) == false);
        }

        private void CloseFile()
        {
            // Closing behaves exactly like starting a new file, including the save prompt.
            NewFile();
        }

        private bool CanCloseFile()
        {
            return (string.IsNullOrEmpty(m_modelEditor.ViewModel.SourceCode) == false);
        }

        private void Exit()
        {
            var result = SaveChanges();
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            Application.Current.Shutdown();
        }

        private void ChangeOptions()
        {
            var service = this.GetService<IEditOptionsService>();
            var result = service.ShowDialog(m_window);
            if (result.HasValue && result.Value == true)
            {
                // The model is redrawn only after the options dialog returns true, and only if the
                // editor's redraw command can execute.
                if (m_modelEditor.ViewModel.RedrawModelCommand.CanExecute(null))
                {
                    m_modelEditor.ViewModel.RedrawModelCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Handles the user clicking on the 'X' button on this window.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void MainWindowViewModel_CloseRequest(object sender, CloseRequestEventArgs e)
        {
            MessageBoxResult? result = this.SaveChanges();
            // A null result means nothing needed saving, so the window closes at once.
            if (!result.HasValue)
            {
                // There is no file to save
                m_window.Close();
            }
            else
            {
                // Cancel leaves the window open, while Yes and No both close it. Any other result
                // can't come from the YesNoCancel prompt and would also leave it open.
                switch (result.Value)
                {
                    case MessageBoxResult.Cancel:
                        break;
                    case MessageBoxResult.Yes:
                        // SaveChanges has already saved the document.
                        m_window.Close();
                        break;
                    case MessageBoxResult.No:
                        m_window.Close();
                        break;
                }
            }
        }

        #region Save and Load Methods

        private void _OpenFile(string filePath)
        {
            try
            {
                // The whole file is read into the editor as text. The path, recent-file entry and
                // clean state are set only after the read succeeds.
                using (StreamReader sr = new StreamReader(filePath))
                {
                    m_modelEditor.ViewModel.SourceCode = sr.ReadToEnd();
                }

                this.FilePath = filePath;
                m_recentFileList.InsertFile(filePath);
                // The flag is cleared after the text is loaded, so the opened document starts
                // clean.
                this.IsDirty = false;
                UpdateTitle();
            }
            catch (Exception ex)
            {
                // Any exception is shown in a message box, and the path is removed from the
                // recent-file list.
                IMessageBoxService mbs = this.GetService<IMessageBoxService>();
                mbs.Show(ex.Message, "BarModelMaker", MessageBoxButton.OK);
                m_recentFileList.RemoveFile(filePath);
            }
        }

        private void _Save()
        {
            // Overwrites the file at FilePath with the editor text. If the write throws, IsDirty
            // stays true and the exception reaches the caller, so a failed save leaves the
            // document dirty.
            using (StreamWriter sw = new StreamWriter(this.FilePath))
            {
                sw.Write(m_modelEditor.ViewModel.SourceCode);
            }

            this.IsDirty = false;
            m_recentFileList.InsertFile(this.FilePath);
        }

        private void _SaveAsBm(string filePath)
        {
            // _Save writes to FilePath, so the new path has to be set first.
            this.FilePath = filePath;
            _Save();
        }

        private void _SaveAsSvg(string filePath)
        {
            BMExecutionEngine engine = new BMExecutionEngine();
            // If the source doesn't initialize, no file is created at all.
            if (engine.Initialize(m_modelEditor.ViewModel.SourceCode))
            {
                using (StreamWriter sw = new StreamWriter(filePath))
                {
                    BMGLayoutParameters parameters = new BMGLayoutParameters();
                    sw.WriteLine(BMGSvgWriter.StartSvg(parameters, true));

                    BMGSvgWriter writer = new BMGSvgWriter(parameters);
                    int index = 0;
                    double height = 0;
                    // One SVG group is written per engine step, each from a new BMGModel built on
                    // the engine's state after that step. index counts the groups, and only the
                    // first call passes true as the last argument.
                    while (engine.CanStep())
                    {
                        engine.Step();
                        var model = new BMGModel(engine.Model);
                        // Text is measured with WPF FormattedText in the requested font family and
                        // size, using normal style, weight and stretch and the current culture.
                        // Its width, height and baseline are handed back to the layout.
                        model.Layout(600, parameters, delegate(string text, string fontFamily, double fontSize)
                        {
                            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                new Typeface(new FontFamily(fontFamily), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                                fontSize, Brushes.Black);
                            var tm = new TextMetrics();
                            tm.Width = formattedText.Width;
                            tm.Height = formattedText.Height;
                            tm.Baseline = formattedText.Baseline;
                            return tm;
                        });
                        
                        // height keeps the tallest model height seen over all steps and is passed
                        // to WriteCode below.
                        height = Math.Max(height, model.Height);
                        string str = writer.WriteSvgGroup(model, index, index == 0);
                        sw.WriteLine(str);
                        index++;
                    }

                    // An empty chunk from WriteCode ends the SVG without it; otherwise the chunk
                    // is written and EndSvg is passed true. Both paths give EndSvg the number of
                    // groups written.
                    string chunk = writer.WriteCode(engine.Lines, height, 20);
                    if(string.IsNullOrEmpty(chunk))
                    {
                        sw.WriteLine(BMGSvgWriter.EndSvg(index, false));
                    }
                    else
                    {
                        sw.WriteLine(chunk);
                        sw.WriteLine(BMGSvgWriter.EndSvg(index, true));
                    }
                }
            }

        }

        #endregion

        /// <summary>
        /// Fills the registry that GetService reads with every service the view models ask for.
        /// </summary>
        private void RegisterKnownServiceTypes()
        {
            RegisterService<IAddBarService>(new AddBarService());
            RegisterService<IAddBoxService>(new AddBoxService());
            RegisterService<IAddBoxLabelService>(new AddBoxLabelService());
            RegisterService<IAddSideLabelService>(new AddSideLabelService());
            RegisterService<ICutBoxService>(new CutBoxService());
            RegisterService<IShiftBoxService>(new ShiftBoxService());
            RegisterService<IUpdateBoxService>(new UpdateBoxService());
            RegisterService<IRatioConstraintService>(new RatioConstraintService());
            RegisterService<IAdditiveConstraintService>(new AdditiveConstraintService());
            RegisterService<IEditOptionsService>(new EditOptionsService());
            RegisterService<IMessageBoxService>(new MessageBoxService());
            RegisterService<IOpenFileService>(new OpenFileService());
            RegisterService<ISaveFileService>(new SaveFileService());
        }

        private void UpdateTitle()
        {
            // Dirty documents get an asterisk after the name: "model.bm* - Bar Model Maker" versus
            // "model.bm - Bar Model Maker".
            if (this.IsDirty)
            {
               this.Title = string.Format("{0}* - Bar Model Maker", this.FileName);
            }
            else
            {
                this.Title = string.Format("{0} - Bar Model Maker", this.FileName);
            }
        }

        private void OpenUserManual()
        {
            // The manual is looked up in a doc folder next to the executing assembly and handed to
            // Process.Start; nothing here catches a failure to start it.
            Assembly asm = Assembly.GetExecutingAssembly();
            string folderPath = Path.GetDirectoryName(asm.Location);
            string docPath = Path.Combine(folderPath, @"doc\BarModelMaker User Manual.pdf");
            System.Diagnostics.Process.Start(docPath);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Owner window for the open, save and options dialogs, and the window the close handler
        /// closes.
        /// </summary>
        private Window m_window;
        /// <summary>
        /// Sentinel stored in FilePath for a document without a file; the title also shows it as
        /// the file name.
        /// </summary>
        private static string UNTITLED = "Untitled";
        private BarModelEditor m_modelEditor;
        private ModelPlayer m_modelPlayer;
        private RecentFileList m_recentFileList;

        private DelegateCommand m_newCommand;
        private DelegateCommand m_openCommand;
        private DelegateCommand m_saveCommand;
        private DelegateCommand m_saveAsCommand;
        private DelegateCommand m_closeFileCommand;
        private DelegateCommand m_exitCommand;
        private DelegateCommand m_optionsCommand;
        private DelegateCommand m_userManualCommand;

        #endregion
    }
}
