// Stand-in for the ICSharpCode.AvalonEdit text editor (no registry here serves it): a plain
// editor on WPF's own TextBox, with only the members Bar Model Maker calls. No colouring is drawn.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A caret place; line and column count from 1. The visual column is not kept.
    /// </summary>
    public struct TextViewPosition
    {
        public TextViewPosition(int line, int column, int visualColumn)
        {
            Line = line;
            Column = column;
        }

        public TextViewPosition(int line, int column)
            : this(line, column, -1)
        {
        }

        public int Line { get; }
        public int Column { get; }
    }

    public class TextEditor : ContentControl
    {
        public TextEditor()
        {
            TextArea = new TextArea();
            TextArea.TextChanged += (sender, e) => TextChanged?.Invoke(this, EventArgs.Empty);
            Content = TextArea;
            // Tab goes straight into the text box.
            IsTabStop = false;
        }

        /// <summary>
        /// Keyboard focus given to the editor itself (Focus(), the FocusManager) goes on to its
        /// text box, where the keys typed next belong.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
            {
                e.Handled = true;
                Keyboard.Focus(TextArea);
            }
        }

        public event EventHandler TextChanged;

        public TextArea TextArea { get; private set; }

        public string Text
        {
            get { return TextArea.Text; }
            set { TextArea.Text = value; }
        }

        public int CaretOffset
        {
            get { return TextArea.CaretIndex; }
        }

        public int LineCount
        {
            get { return Text.Split('\n').Length; }
        }

        public void ScrollToLine(int line)
        {
            TextArea.ScrollToLine(Math.Max(0, Math.Min(line, LineCount) - 1));
        }

        public void ScrollToEnd()
        {
            TextArea.ScrollToEnd();
        }

        public void Clear()
        {
            TextArea.Clear();
        }
    }

    /// <summary>
    /// The text box the editor shows.
    /// </summary>
    public class TextArea : TextBox
    {
        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            FontFamily = new FontFamily("Consolas");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Caret = new Caret(this);
        }

        public Caret Caret { get; private set; }
    }

    public class Caret
    {
        private readonly TextArea m_textArea;

        internal Caret(TextArea textArea)
        {
            m_textArea = textArea;
            textArea.SelectionChanged += (sender, e) => PositionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler PositionChanged;

        /// <summary>
        /// Reads and sets the caret by line and column, both from 1; a place past the text is
        /// moved to its nearest end.
        /// </summary>
        public TextViewPosition Position
        {
            get
            {
                string text = m_textArea.Text.Substring(0, m_textArea.CaretIndex);
                int lineStart = text.LastIndexOf('\n') + 1;
                return new TextViewPosition(text.Split('\n').Length, m_textArea.CaretIndex - lineStart + 1);
            }
            set
            {
                string[] lines = m_textArea.Text.Split('\n');
                int line = Math.Max(1, Math.Min(value.Line, lines.Length));
                int offset = 0;
                for (int i = 0; i < line - 1; i++)
                {
                    offset += lines[i].Length + 1;
                }
                m_textArea.CaretIndex = offset + Math.Max(0, Math.Min(value.Column - 1, lines[line - 1].Length));
            }
        }
    }
}
