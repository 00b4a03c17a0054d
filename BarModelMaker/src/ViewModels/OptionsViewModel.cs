using System.Windows.Input;
using System.Windows.Media;
using CoreMVVM.Commands;
using CoreMVVM.ViewModels;
using BarModelUI;

namespace BarModelMaker.ViewModels
{
	/// <summary>
	/// Represents the options view model.
	/// </summary>
	public class OptionsViewModel : ViewModelBase
	{
		#region Attributes

		// Attributes
		private double m_boxHeight = 24;
		private string m_boxFillColor;
		private string m_boxStrokeColor;
		private string m_boxNumberColor;
		private double m_boxStrokeWidth = 1;
		private double m_boxStrokeDashOn;
		private double m_boxStrokeDashOff;
		/// <summary>
		/// The d suffix makes this a double division. Written as 1 / 6, it would be integer
		/// division giving 0.
		/// </summary>
		private double m_markerHeightRatio = 1 / 6d;
		private double m_barMargin = 10;
		private double m_titleBarMargin = 10;
		private FontFamily m_titleFontFamily = new FontFamily("Arial");
		private double m_titleFontSize = 18;
		private FontFamily m_labelFontFamily = new FontFamily("Arial");
		private double m_labelFontSize = 14;
		/// <summary>
		/// This holds a width, which is twice the brace radius: a radius of 3.75 gives 7.5.
		/// </summary>
		private double m_labelBraceWidth = 3.75 * 2;
		private double m_labelStrokeWidth = 1;
		private double m_boxLabelMargin = 4;
		private double m_braceTextMargin = 4;
		private double m_sideLabelMargin = 10;
		private double m_animationInterval = 2;

		// Commands
		private DelegateCommand m_ok;
		private DelegateCommand m_cancel;

		#endregion

		/// <summary>
		/// Represents the options view model.
		/// </summary>
		public OptionsViewModel()
		{
			// Every field is loaded from PlotterSettings. This view model never writes the edited
			// values back, and Accept only closes the dialog.
			m_boxHeight = PlotterSettings.BoxHeight;
			m_boxFillColor = PlotterSettings.BoxFillColor;
			m_boxStrokeColor = PlotterSettings.BoxStrokeColor;
			m_boxNumberColor = PlotterSettings.BoxNumberColor;
			m_boxStrokeWidth = PlotterSettings.BoxStrokeWidth;
			// BoxStrokeDashArray must have at least two entries. Entry 0 is the drawn length and
			// entry 1 is the gap.
			m_boxStrokeDashOn = PlotterSettings.BoxStrokeDashArray[0];
			m_boxStrokeDashOff = PlotterSettings.BoxStrokeDashArray[1];
			m_markerHeightRatio = PlotterSettings.MarkerHeightRatio;
			m_barMargin = PlotterSettings.BarGap;
			m_titleBarMargin = PlotterSettings.TitleBarGap;
			// PlotterSettings keeps font families as names, so a FontFamily is built from each
			// name for binding.
			m_titleFontFamily = new FontFamily(PlotterSettings.TitleFontFamily);
			m_titleFontSize = PlotterSettings.TitleFontSize;
			m_labelFontFamily = new FontFamily(PlotterSettings.LabelFontFamily);
			m_labelFontSize = PlotterSettings.LabelFontSize;
			// The stored value is a radius but the dialog edits a width. Example: a radius of 4
			// shows as 8, so anything that applies this value back has to halve it.
			m_labelBraceWidth = PlotterSettings.LabelBraceRadius * 2;
			m_labelStrokeWidth = PlotterSettings.LabelStrokeWidth;
			m_boxLabelMargin = PlotterSettings.BoxLabelGap;
			m_braceTextMargin = PlotterSettings.BraceTextGap;
			m_sideLabelMargin = PlotterSettings.SideLabelGap;
			m_animationInterval = PlotterSettings.AnimationInterval;
		}

		/// <summary>
		/// The height of a box.
		/// </summary>
		public double BoxHeight
		{
			get
			{
				return this.m_boxHeight;
			}
			set
			{
				this.m_boxHeight = value;
				this.OnPropertyChanged("BoxHeight");
			}
		}

		/// <summary>
		/// The fill color of a box.
		/// </summary>
		public string BoxFillColor
		{
			get
			{
				return this.m_boxFillColor;
			}
			set
			{
				this.m_boxFillColor = value;
				this.OnPropertyChanged("BoxFillColor");
			}
		}

		/// <summary>
		/// The stroke color of a box.
		/// </summary>
		public string BoxStrokeColor
		{
			get
			{
				return this.m_boxStrokeColor;
			}
			set
			{
				this.m_boxStrokeColor = value;
				this.OnPropertyChanged("BoxStrokeColor");
			}
		}

		/// <summary>
		/// The number color of a box.
		/// </summary>
		public string BoxNumberColor
		{
			get
			{
				return this.m_boxNumberColor;
			}
			set
			{
				this.m_boxNumberColor = value;
				this.OnPropertyChanged("BoxNumberColor");
			}
		}

		/// <summary>
		/// The stroke thickness of a box.
		/// </summary>
		public double BoxStrokeWidth
		{
			get
			{
				return this.m_boxStrokeWidth;
			}
			set
			{
				this.m_boxStrokeWidth = value;
				this.OnPropertyChanged("BoxStrokeWidth");
			}
		}

		/// <summary>
		/// The length to draw the dash line.
		/// </summary>
		public double BoxStrokeDashOn
		{
			get
			{
				return this.m_boxStrokeDashOn;
			}
			set
			{
				this.m_boxStrokeDashOn = value;
				this.OnPropertyChanged("BoxStrokeDashOn");
			}
		}

		/// <summary>
		/// The length to skip the dash line.
		/// </summary>
		public double BoxStrokeDashOff
		{
			get
			{
				return this.m_boxStrokeDashOff;
			}
			set
			{
				this.m_boxStrokeDashOff = value;
				this.OnPropertyChanged("BoxStrokeDashOff");
			}
		}

		/// <summary>
		/// The marker height ratio.
		/// </summary>
		public double MarkerHeightRatio
		{
			get
			{
				return this.m_markerHeightRatio;
			}
			set
			{
				this.m_markerHeightRatio = value;
				this.OnPropertyChanged("MarkerHeightRatio");
			}
		}

		/// <summary>
		/// The margin between bars.
		/// </summary>
		public double BarMargin
		{
			get
			{
				return this.m_barMargin;
			}
			set
			{
				this.m_barMargin = value;
				this.OnPropertyChanged("BarMargin");
			}
		}

		/// <summary>
		/// The length of a space between the title and the first bar.
		/// </summary>
		public double TitleBarMargin
		{
			get
			{
				return this.m_titleBarMargin;
			}
			set
			{
				this.m_titleBarMargin = value;
				this.OnPropertyChanged("TitleBarMargin");
			}
		}

		/// <summary>
		/// The font family of the model title.
		/// </summary>
		public FontFamily TitleFontFamily
		{
			get
			{
				return this.m_titleFontFamily;
			}
			set
			{
				this.m_titleFontFamily = value;
				this.OnPropertyChanged("TitleFontFamily");
			}
		}

		/// <summary>
		/// The font size of the model title.
		/// </summary>
		public double TitleFontSize
		{
			get
			{
				return this.m_titleFontSize;
			}
			set
			{
				this.m_titleFontSize = value;
				this.OnPropertyChanged("TitleFontSize");
			}
		}

		/// <summary>
		/// The font family of a label.
		/// </summary>
		public FontFamily LabelFontFamily
		{
			get
			{
				return this.m_labelFontFamily;
			}
			set
			{
				this.m_labelFontFamily = value;
				this.OnPropertyChanged("LabelFontFamily");
			}
		}

		/// <summary>
		/// The font size of a label.
		/// </summary>
		public double LabelFontSize
		{
			get
			{
				return this.m_labelFontSize;
			}
			set
			{
				this.m_labelFontSize = value;
				this.OnPropertyChanged("LabelFontSize");
			}
		}

		/// <summary>
		/// The width of a label brace.
		/// </summary>
		public double LabelBraceWidth
		{
			get
			{
				return this.m_labelBraceWidth;
			}
			set
			{
				this.m_labelBraceWidth = value;
				this.OnPropertyChanged("LabelBraceWidth");
			}
		}

		/// <summary>
		/// The thickness of a label stroke.
		/// </summary>
		public double LabelStrokeWidth
		{
			get
			{
				return this.m_labelStrokeWidth;
			}
			set
			{
				this.m_labelStrokeWidth = value;
				this.OnPropertyChanged("LabelStrokeWidth");
			}
		}

		/// <summary>
		/// The margin between the label and the box.
		/// </summary>
		public double BoxLabelMargin
		{
			get
			{
				return this.m_boxLabelMargin;
			}
			set
			{
				this.m_boxLabelMargin = value;
				this.OnPropertyChanged("BoxLabelMargin");
			}
		}

		/// <summary>
		/// The margin between the text on a brace and the brace.
		/// </summary>
		public double BraceTextMargin
		{
			get
			{
				return this.m_braceTextMargin;
			}
			set
			{
				this.m_braceTextMargin = value;
				this.OnPropertyChanged("BraceTextMargin");
			}
		}

		/// <summary>
		/// The margin of a side label.
		/// </summary>
		public double SideLabelMargin
		{
			get
			{
				return this.m_sideLabelMargin;
			}
			set
			{
				this.m_sideLabelMargin = value;
				this.OnPropertyChanged("SideLabelMargin");
			}
		}

		/// <summary>
		/// The interval of play animation.
		/// </summary>
		public double AnimationInterval
		{
			get
			{
				return this.m_animationInterval;
			}
			set
			{
				this.m_animationInterval = value;
				this.OnPropertyChanged("AnimationInterval");
			}
		}

		/// <summary>
		/// The command performed when the OK button is clicked.
		/// </summary>
		public ICommand OKCommand
		{
			get
			{
				if (this.m_ok == null)
				{
					this.m_ok = new DelegateCommand(this.Accept);
				}

				return this.m_ok;
			}
		}

		/// <summary>
		/// The command performed when the Cancel button is clicked.
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				if (this.m_cancel == null)
				{
					this.m_cancel = new DelegateCommand(this.Cancel);
				}

				return this.m_cancel;
			}
		}

		/// <summary>
		/// Accepts data entered.
		/// </summary>
		private void Accept()
		{
			// The true result tells the opener that the values were accepted. No settings are
			// applied here.
			this.RaiseCloseRequest(true);
		}

		/// <summary>
		/// Cancels the operation.
		/// </summary>
		private void Cancel()
		{
			// Closing with false tells the opener to discard the edited values.
			this.RaiseCloseRequest(false);
		}
	}
}
