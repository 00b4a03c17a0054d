/*
 * Renders a bar-model graphic tree as SVG text by visiting it, passing a coordinate offset (the
 * private value-type Point) down through nested elements so that each child is drawn relative to
 * its parent. Static helpers build the document head, with a CSS block filled from the layout
 * parameters, and optionally the step buttons and a script that shows one step group at a time.
 * WriteSvg returns a complete static document. WriteSvgGroup and WriteCode return fragments meant
 * to sit between StartSvg(lp, true) and EndSvg(totalSteps, hasCode). WriteSvg and WriteSvgGroup
 * point the shared m_writer field at a new writer before visiting, so one instance should not run
 * two writes at once.
 */
namespace BarModel.GraphicModel
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    
    public class BMGSvgWriter : BMGIVisitor
  {
    public BMGSvgWriter( BMGLayoutParameters lp )
    {
      m_layoutParameters = lp;
    }

    /// <summary>
    /// The CSS template is formatted with the invariant culture, so a stroke width of 1.5 is
    /// written as "1.5" under any locale. With dynamic set, the header carries the onload hook and
    /// the four navigation buttons follow the styles. Otherwise only the header and styles are
    /// returned. The code font is fixed at Courier, size 10.
    /// </summary>
    public static string StartSvg( BMGLayoutParameters lp, bool dynamic )
    {
      string styles = string.Format( CultureInfo.InvariantCulture, m_styles, lp.BoxFillColor, lp.BoxStrokeColor, lp.BoxStrokeWidth, lp.TitleFontFamily, lp.TitleFontSize, lp.LabelFontFamily, lp.LabelFontSize, "Courier", 10 );

      if( dynamic )
      {
        return m_dynamicSvg + styles + m_buttons;        
      }
      else
      {
        return m_staticSvg + styles;
      }
    }


    /// <summary>
    /// totalSteps must equal the number of step_N groups written, because MoveToStep looks up every
    /// id from step_0 to step_{totalSteps-1}, and code_N as well when hasCode is true. The function
    /// text is passed as a format argument, not placed inside the template, so its JavaScript
    /// braces are not read as placeholders.
    /// </summary>
    public static string EndSvg( int totalSteps, bool hasCode )
    {
      string vars = string.Format( m_scriptVariables, totalSteps, hasCode ? "true" : "false" );

      string script = string.Format( m_script, vars, m_scriptFunctions );
      
      return script + EndSvg();
    }


    public static string EndSvg()
    {
      return "</svg>";
    }


    /// <summary>
    /// Starts at the origin (0,0) with the static header, so no space is reserved for buttons.
    /// </summary>
    public string  WriteSvg( BMGModel model )
    {
      using( StringWriter writer = new StringWriter( CultureInfo.InvariantCulture ) )
      {
        m_writer = writer;
        m_writer.WriteLine( StartSvg( m_layoutParameters, false ) );
        Point point = new Point();
        point.X = 0;
        point.Y = 0;
        model.Accept( this, point );
        m_writer.WriteLine( EndSvg() );
        return writer.ToString();
      }
    }


    /// <summary>
    /// Starts the model at y = m_buttonHeight (40) so it sits below the buttons. The group id
    /// step_N is what the script toggles, and the caller's visible flag sets the group's starting
    /// state.
    /// </summary>
    public string WriteSvgGroup( BMGModel model, int groupId, bool visible  )
    {
      using( StringWriter writer = new StringWriter( CultureInfo.InvariantCulture ) )
      {        
        m_writer = writer; 
        m_writer.WriteLine( string.Format("<g id='step_{0}' visibility='{1}'>", groupId, visible ? "visible": "hidden") );
        Point point = new Point();
        point.X = 0;
        point.Y = m_buttonHeight;
        model.Accept(this, point);
        m_writer.WriteLine( "</g>" );
        return writer.ToString();
      }
    }


    /// <summary>
    /// Code lines are placed below the buttons and the model. For example, a model height of 100
    /// and a margin of 10 give a first baseline at 40+100+10=150, and each later line sits 14
    /// further down. Ids count only lines that are not blank once trimmed (CRLF text leaves "\r"
    /// on a blank line), as the parser does, so code_N is the line of step N.
    /// </summary>
    public string WriteCode( string[] lines, double modelHeight, double margin )
    {
      using( StringWriter writer = new StringWriter() )
      {        
        int id = 0;
        double x = 10;
        double y = m_buttonHeight + modelHeight + margin;
        bool visible = true;

        foreach( var line in lines )
        {
          if( !string.IsNullOrWhiteSpace( line ) )
          {
            writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "<text id='code_{0}'  x='{1:0.##}' y='{2:0.##}' text-anchor='start' class='{3}' visibility='{4}' >{5}</text>", id++, x, y, "Code", visible ? "visible" : "hidden", EscapeXml( line ) ) );
            y += 14;
            // Only the first non-blank line starts visible. The script then reveals code_0 up to
            // the current step's line as the user steps forward.
            visible = false;
          }
        }

        return writer.ToString();
      }
    }
        

    #region BMGIVisitor implementation
    
    /// <summary>
    /// Each bar panel is wrapped in its own group. The side label panel is drawn afterwards from
    /// the same starting offset.
    /// </summary>
    public object VisitModel( BMGModel model, object data )
    {
      foreach( var bar in model.BarPanels )
      {
        m_writer.WriteLine( "<g>" );
        bar.Accept( this, data );
        m_writer.WriteLine( "</g>" );
      }

      model.SideLabelPanel.Accept( this, data );

      return null;
    }


    /// <summary>
    /// Point is a struct, so the unboxed copy is changed here and the caller's offset stays as it
    /// was. The children receive the panel's absolute origin: for an offset of (0,40) and a bar at
    /// (10,5), the title, boxes and labels are placed relative to (10,45).
    /// </summary>
    public object VisitBarPanel( BMGBarPanel bar, object data )
    {
      Point point = (Point)data;
      point.X += bar.X;
      point.Y += bar.Y;

      bar.Title.Accept( this, point );

      foreach( BMGBox box in bar.Boxes )
      {
        box.Accept( this, point );
      }

      foreach( BMGBoxLabel upperLabel in bar.UpperLabels )
      {
        upperLabel.Accept( this, point );
      }

      foreach( BMGBoxLabel lowerLabel in bar.LowerLabels )
      {
        lowerLabel.Accept( this, point );
      }

      return null;
    }

    
    /// <summary>
    /// Text is right-anchored at the title area's right edge minus RightMargin and centred
    /// vertically. For example, Y 0, Height 30, text height 12 and baseline 10 give y = 0 +
    /// (30-12)/2 + 10 = 19, plus the offset. This visit returns the anchor x as a boxed double,
    /// while the others return null.
    /// </summary>
    public object VisitBarTitle( BMGBarTitle title, object data )
    {
      Point point = (Point)data;
      double x = point.X + title.X + title.Width - title.RightMargin;
      double y = point.Y + title.Y + ( title.Height - title.TextMetrics.Height ) / 2.0 + title.TextMetrics.Baseline;

      // A title in the layout's default font uses the BarTitle CSS class. Any other font is
      // written inline as attributes.
      if( IsDefaultBarTitle( title.FontFamily, title.FontSize ) )
      {
        m_writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "<text x='{0:0.##}' y='{1:0.##}' text-anchor='end' class='{2}' >{3}</text>", x, y, "BarTitle", EscapeXml( title.Text ) ) );
      }
      else
      {
        m_writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "<text x='{0:0.##}' y='{1:0.##}' text-anchor='end' font-family='{2}' font-size='{3}' >{4}</text>", x, y, EscapeXml( title.FontFamily ), title.FontSize, EscapeXml( title.Text ) ) );
      }

      return x;
    }


    /// <summary>
    /// The width is raised to at least 1 so that a zero-width box still shows. With no fill colour
    /// the rect uses the DefaultBox class; otherwise its fill comes from the box and its stroke
    /// colour from the layout.
    /// </summary>
    public object VisitBox( BMGBox box, object data )
    {
      Point point = (Point)data;
      double x = point.X + box.X;
      double y = point.Y + box.Y;

      if( null == box.Box.FillColor )
      {
        // The rect tag is written without its closing so that the dash attribute can be appended
        // below.
        m_writer.Write( string.Format( CultureInfo.InvariantCulture, "<rect x='{0:0.##}' y='{1:0.##}' width='{2:0.##}' height='{3:0.##}' class='{4}' ", x, y, Math.Max( 1, box.Width ), box.Height, "DefaultBox" ) );
      }
      else
      {
        m_writer.Write( string.Format( CultureInfo.InvariantCulture, "<rect x='{0:0.##}' y='{1:0.##}' width='{2:0.##}' height='{3:0.##}' fill='{4}' stroke='{5}' ", x, y, Math.Max( 1, box.Width ), box.Height, box.Box.FillColor.ToString(), m_layoutParameters.BoxStrokeColor ) );       
      }

      if( box.Box.StrokeStyle == BMStrokeStyle.Dashed )
      {
        m_writer.WriteLine( "stroke-dasharray='4,4' />");
      }
      else
      {
        m_writer.WriteLine( "/>" ); 
      }

      return null;
    }


    /// <summary>
    /// The offset is advanced to the label's origin, and the brace is drawn from that point. The
    /// text is centred horizontally over the label width, with its baseline at TextTop plus the
    /// metrics' baseline.
    /// </summary>
    public object VisitBoxLabel( BMGBoxLabel label, object data )
    {
      Point point = (Point)data;
      point.X += label.X;
      point.Y += label.Y;

      label.Brace.Accept( this, point );

      if( IsDefaultLabelTitle( label.FontFamily, label.FontSize ) )
      {
        m_writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "<text x='{0:0.##}' y='{1:0.##}' text-anchor='middle' class='{2}' >{3}</text>",
          point.X + label.Width / 2, point.Y + label.TextTop + label.TextMetrics.Baseline, "LabelTitle", EscapeXml( label.Text ) ) );
      }
      else
      {
        m_writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "<text x='{0:0.##}' y='{1:0.##}' text-anchor='middle' font-family='{2}' font-size='{3}' >{4}</text>",
          point.X + label.Width / 2, point.Y + label.TextTop + label.TextMetrics.Baseline, EscapeXml( label.FontFamily ), label.FontSize, EscapeXml( label.Text ) ) );
      }

      return null;
    }


    public object VisitSideLabelPanel( BMGSideLabelPanel panel, object data )
    {
      Point point = (Point)data;
      point.X += panel.X;
      point.Y += panel.Y;

      foreach( BMGSideLabel label in panel.Labels )
      {
        label.Accept( this, point );
      }

      return null;
    }


    /// <summary>
    /// The text is anchored at its start, TextLeft in from the label's origin, and centred
    /// vertically in the label height in the same way as a bar title.
    /// </summary>
    public object VisitSideLabel( BMGSideLabel label, object data )
    {
      Point point = (Point)data;
      point.X += label.X;
      point.Y += label.Y;

      label.Brace.Accept( this, point );

      if( IsDefaultLabelTitle( label.FontFamily, label.FontSize ) )
      {
        m_writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "<text x='{0:0.##}' y='{1:0.##}' text-anchor='start' class='{2}' >{3}</text>",
          point.X + label.TextLeft, point.Y + ( label.Height - label.TextMetrics.Height ) / 2.0 + label.TextMetrics.Baseline, "LabelTitle", EscapeXml( label.Text ) ) );
      }
      else
      {
        m_writer.WriteLine( string.Format( CultureInfo.InvariantCulture, "<text x='{0:0.##}' y='{1:0.##}' text-anchor='start' font-family='{2}' font-size='{3}' >{4}</text>",
          point.X + label.TextLeft, point.Y + ( label.Height - label.TextMetrics.Height ) / 2.0 + label.TextMetrics.Baseline, EscapeXml( label.FontFamily ), label.FontSize, EscapeXml( label.Text ) ) );
      }

      return null;
    }


    /// <summary>
    /// The Up, Down and Right directions draw a curly brace as a path of arcs with radius r and
    /// straight runs. Any other direction value writes nothing.
    /// </summary>
    public object VisitBrace( BMGBrace brace, object data )
    {
      Point point = (Point)data;
      double x = point.X + brace.X;
      double y = point.Y + brace.Y;
      

      switch( brace.Direction )
      {
        case BMGBrace.BraceDirection.Up:
          {
            double w = brace.Width;
            double h = brace.Height;
            double r = brace.BraceRadius;
            // Each half of the brace spends 2r on arcs, which leaves wr for the straight run. For
            // w=100 and r=5, wr=40: the path arcs from x to x+5, runs to x+45, arcs to the tip at
            // x+50, arcs to x+55, runs to x+95 and arcs down to x+100.
            double wr = w / 2 - r * 2;

            m_writer.WriteLine( "<path d=\"M {0:0.##},{1:0.##} A {2:0.##},{2:0.##} 0 0,1 {3:0.##},{4:0.##} \r\nh {5:0.##} \r\nA {2:0.##},{2:0.##} 0 0,0 {6:0.##},{7:0.##}\r\nA {2:0.##},{2:0.##} 0 0,0 {8:0.##},{9:0.##}\r\nh {5:0.##}\r\nA {2:0.##},{2:0.##} 0 0,1 {10:0.##},{11:0.##}\" class='{12}' />",
              x, y + h, r, x + r, y + r, wr, x + w / 2, y, x + w / 2 + r, y + r, x + w, y + h, "Brace" );
          }
          break;

        case BMGBrace.BraceDirection.Down:
          {
            double w = brace.Width;
            double h = brace.Height;
            double r = brace.BraceRadius;
            // This is the Up shape mirrored: it starts and ends on the top edge, with the tip at
            // the bottom (y+h).
            double wr = w / 2 - r * 2;
            
            m_writer.WriteLine( "<path d=\"M {0:0.##},{1:0.##} A {2:0.##},{2:0.##} 0 0,0 {3:0.##},{4:0.##} \r\nh {5:0.##} \r\nA {2:0.##},{2:0.##} 0 0,1 {6:0.##},{7:0.##}\r\nA {2:0.##},{2:0.##} 0 0,1 {8:0.##},{9:0.##}\r\nh {5:0.##}\r\nA {2:0.##},{2:0.##} 0 0,0 {10:0.##},{11:0.##}\" class='{12}' />",
              x, y, r, x + r, y + r, wr, x + w / 2, y + h, x + w / 2 + r, y + r, x + w, y, "Brace" );
          }
          break;

        case BMGBrace.BraceDirection.Right:
          {
            double w = brace.Width;
            double h = brace.Height;
            double r = brace.BraceRadius;
            // This is the vertical form, with the tip on the right at (x+w, y+h/2) and straight
            // runs of h/2 - 2r.
            double hr = h / 2 - r * 2;

            m_writer.WriteLine( "<path d=\"M {0:0.##},{1:0.##} A{2:0.##},{2:0.##} 0 0,1 {3:0.##},{4:0.##} \r\nv {5:0.##} \r\nA{2:0.##},{2:0.##} 0 0,0 {6:0.##},{7:0.##}\r\nA{2:0.##},{2:0.##} 0 0,0 {8:0.##},{9:0.##}\r\nv {5:0.##}\r\nA{2:0.##},{2:0.##} 0 0,1 {10:0.##},{11:0.##}\" class='{12}' />",
              x, y, r, x + r, y + r, hr, x + w, y + h / 2, x + r, y + h / 2 + r, x, y + h, "Brace" );
          }
          break;
      }

      return null;
    }


    #endregion

   
    #region helpers

    /// <summary>
    /// The font family is compared without regard to case, and the size must be exactly equal.
    /// </summary>
    private bool IsDefaultBarTitle( string fontFamily, double fontSize )
    {
      return string.Compare( fontFamily, m_layoutParameters.TitleFontFamily, StringComparison.OrdinalIgnoreCase ) == 0 &&
        fontSize == m_layoutParameters.TitleFontSize;
    }


    private bool IsDefaultLabelTitle( string fontFamily, double fontSize )
    {
      return string.Compare( fontFamily, m_layoutParameters.LabelFontFamily, StringComparison.OrdinalIgnoreCase ) == 0 &&
        fontSize == m_layoutParameters.LabelFontSize;
    }


    /// <summary>
    /// The ampersand is replaced first so that the entities added by the later replacements are not
    /// escaped a second time. Null or empty text is returned as it is.
    /// </summary>
    private static string EscapeXml( string text )
    {
      if( string.IsNullOrEmpty( text ) )
      {
        return text;
      }

      return text.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ).Replace( "\"", "&quot;" ).Replace( "'", "&apos;" );
    }
    #endregion

    #region string constants

    /// <summary>
    /// Doubled braces become literal CSS braces under string.Format. Placeholders 0 to 8 match the
    /// arguments in StartSvg.
    /// </summary>
    static readonly string m_styles = @"
    <style type=""text/css""><![CDATA[
      g.button:hover{{
        opacity: 0.75;
      }}
  
      rect.DefaultBox{{
	    fill: {0};
	    stroke: {1};
	    stroke-width: {2};
      }}
  
      path.Brace{{
        fill: none;
        stroke: {1};
        stroke-width: {2};
      }}

      text.BarTitle{{
        font-family: {3};
	    font-size: {4};
      }}
  
      text.LabelTitle{{
        font-family: {5};
	    font-size: {6};
      }}
  
      text.Code{{
        font-family: {7};
	    font-size: {8};
      }}
    ]]></style>
";

    /// <summary>
    /// The four 32-pixel buttons sit at y=2 and x = 20, 60, 100 and 140, which fits inside
    /// m_buttonHeight. The button_* path ids are the ones MoveToStep recolours.
    /// </summary>
    static readonly string m_buttons = @"<g id='buttons'>
<g class='button' cursor='pointer' transform='translate(20,2)'
   onclick='FirstStep(evt)'>
  <rect x='0' y='0' rx='5' ry='5'
        width='32' height='32' fill='aliceblue'/>
  <path id='button_first' d=""M 8,8 L 8,24 L 11,24 L 11,8 Z M 11,16 L 24,8 L 24,24 Z"" fill='limegreen' />
</g>

<g class='button' cursor='pointer' transform='translate(60,2)'
   onclick='PreviousStep(evt)'>
  <rect x='0' y='0' rx='5' ry='5'
        width='32' height='32' fill='aliceblue'/>
  <path id='button_prev' d=""M 8,16 L 24,8 L 24,24 Z"" fill='limegreen' />
</g>

<g class='button' cursor='pointer' transform='translate(100,2)'
   onclick='NextStep(evt)'>
  <rect x='0' y='0' rx='5' ry='5'
        width='32' height='32' fill='aliceblue'/>
  <path id='button_next' d=""M 8,8 L 8,24 24,16 Z"" fill='limegreen' />
</g>

<g class='button' cursor='pointer' transform='translate(140,2)'
   onclick='LastStep(evt)'>
  <rect x='0' y='0' rx='5' ry='5'
        width='32' height='32' fill='aliceblue'/>
  <path id='button_last' d=""M 24,8 L 24,24 L 21,24 L 21,8 Z M 21,16 L 8,8 L 8,24 Z"" fill='limegreen' />
</g>
</g>
";

    /// <summary>
    /// This is the vertical space reserved above the step groups and the code lines.
    /// </summary>
    static readonly double m_buttonHeight = 40;

    static readonly string m_staticSvg =
@"<?xml version='1.0' standalone='no'?>
<!DOCTYPE svg PUBLIC ""-//W3C//DTD SVG 1.1//EN"" ""http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd"">
<svg xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" width='100%' height='100%'>
";


    static readonly string m_dynamicSvg = 
@"<?xml version='1.0' standalone='no'?>
<!DOCTYPE svg PUBLIC ""-//W3C//DTD SVG 1.1//EN"" ""http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd"">
<svg xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" width='100%' height='100%' onload='Init(evt)' >
";

    static readonly string m_scriptVariables = @"    var SVGDocument = null;
    var SVGRoot = null;
    var TotalSteps = {0};
    var HasCode = {1};
	var CurrStep = 0;
";

    /// <summary>
    /// Init only records the document. The starting visibility therefore comes from the attributes
    /// written in C# until a button calls MoveToStep. MoveToStep shows only the current step group,
    /// shows code lines up to and including the current step, and greys out first/previous at step
    /// 0 and next/last at the final step.
    /// </summary>
    static readonly string m_scriptFunctions = @"    function Init(evt) {
        SVGDocument = evt.target.ownerDocument;
        SVGRoot = SVGDocument.documentElement;
		CurrStep = 0;
    }

    function NextStep(evt) {
        if (CurrStep + 1 < TotalSteps) {
            MoveToStep(CurrStep + 1);
        }
    }

    function PreviousStep(evt) {
        if (CurrStep > 0) {
            MoveToStep(CurrStep - 1);
        }
    }

    function FirstStep(evt) {
        MoveToStep(0);
    }

    function LastStep(evt) {
        MoveToStep(TotalSteps - 1);
    }

    function MoveToStep(step) {
        CurrStep = step;

        for (var i = 0; i < TotalSteps; i++) {
            var targetId = 'step_' + i;
            var target = SVGDocument.getElementById(targetId);
            if (i == step) {
                target.setAttributeNS(null, 'visibility', 'visible');
            }
            else {
                target.setAttributeNS(null, 'visibility', 'hidden');
            }

            if (HasCode) {
                var code = SVGDocument.getElementById('code_' + i);
                if (i <= CurrStep) {
                    code.setAttributeNS(null, 'visibility', 'visible');
                }
                else {
                    code.setAttributeNS(null, 'visibility', 'hidden');
                }
            }
        }

        if (CurrStep == 0) {
            var target = SVGDocument.getElementById('button_first');
            target.setAttributeNS(null, 'fill', 'lightgrey');

            target = SVGDocument.getElementById('button_prev');
            target.setAttributeNS(null, 'fill', 'lightgrey');
        }
        else {
            var target = SVGDocument.getElementById('button_first');
            target.setAttributeNS(null, 'fill', 'limegreen');

            target = SVGDocument.getElementById('button_prev');
            target.setAttributeNS(null, 'fill', 'limegreen');
        }

        if (CurrStep == TotalSteps - 1) {
            var target = SVGDocument.getElementById('button_last');
            target.setAttributeNS(null, 'fill', 'lightgrey');

            target = SVGDocument.getElementById('button_next');
            target.setAttributeNS(null, 'fill', 'lightgrey');
        }
        else {
            var target = SVGDocument.getElementById('button_last');
            target.setAttributeNS(null, 'fill', 'limegreen');

            target = SVGDocument.getElementById('button_next');
            target.setAttributeNS(null, 'fill', 'limegreen');
        }
    }
";
    static readonly string m_script = @"<script type='text/ecmascript'><![CDATA[
{0}
{1}
]]></script>
";

    #endregion

    /// <summary>
    /// Point is a value type, so each visitor's changes stay in its own copy and never reach the
    /// parent's offset.
    /// </summary>
    struct Point
    {
      internal Point( double x, double y )
      {
        X = x;
        Y = y;
      }

      internal double X, Y;
    }

    /// <summary>
    /// The visit methods write to whichever writer the most recent WriteSvg or WriteSvgGroup call
    /// set here.
    /// </summary>
    private StringWriter m_writer;
    private BMGLayoutParameters m_layoutParameters;

  }
}
