/*
 * An exception that carries the offending box size, with Message overridden to return the text
 * given to the constructor.
 */
namespace BarModel
{
  using System;

  public class InvalidSizeException : Exception
  {
    public InvalidSizeException( BMBoxSize size, string msg )
    {
      Size = size;
      m_message = msg;
    }

    public readonly BMBoxSize Size;

    public override string Message
    {
      get { return m_message; }
    }

    private string m_message;
  }
}
