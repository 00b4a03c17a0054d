using BarModel;
using System.Threading;
using System.Windows.Media;

namespace BarModelUI
{
  /// <summary>
  /// Class collecting extension methods used in the BarModelUI namespace.
  /// </summary>
  public static class UIExtensionMethods
  {
    /// <summary>
    /// Posts the action to the synchronization context after the delay specified by delay variable.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="delay"></param>
    /// <param name="action"></param>
    public static void Post(this SynchronizationContext context, System.TimeSpan delay, System.Action action) {
      // The timer is declared before it is created so the callback can dispose of it; the -1
      // period makes it fire only once.
      Timer timer = null;
      timer = new Timer(delegate {
        timer.Dispose();
        // The callback runs on a thread-pool thread, so the action is handed back through the
        // context, such as the UI thread.
        context.Post(ignore => action(), null);
      }, null, delay, System.TimeSpan.FromMilliseconds(-1));
    }

    private static BrushConverter m_brushConverter = new BrushConverter();

    /// <summary>
    /// Converts a color to a Brush object.
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static Brush ToBrush(this BMColor color) {
      // Named colours go through WPF's brush converter; other colours are built from their RGB
      // bytes.
      if (color.Type == BMColor.ColorType.Named) {
        return (Brush)m_brushConverter.ConvertFromString(color.Name);
      }
      else {
        return new SolidColorBrush(Color.FromRgb(color.R, color.G, color.B));
      }
    }

    /// <summary>
    /// Parses any string the brush converter accepts and throws on text it cannot convert.
    /// </summary>
    public static Brush ToBrush(this string color) {
      return (Brush)m_brushConverter.ConvertFromString(color);
    }
  }
}
