/*
 * A solver unknown whose ID is its column in the equation matrix. Setting Value also marks
 * HasValue true, and HasValue can be cleared separately.
 */
namespace BarModel.LinearEquation
{
  public class Variable
  {
    public int ID
    {
      get;
      set;
    }

    public double Value
    {
      get { return m_value; }

      set
      {
        m_value = value;
        m_hasValue = true;
      }
    }

    public bool HasValue
    {
      get
      {
        return m_hasValue;
      }

      set
      {
        m_hasValue = value;
      }
    }

    public override string ToString()
    {
      return string.Format( "x{0}", ID );
    }

    private double m_value;
    private bool m_hasValue;
  }
}
