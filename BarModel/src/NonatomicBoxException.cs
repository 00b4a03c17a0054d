/*
 * Carries the box involved and a caller-supplied message, which Message and ToString both return
 * unchanged.
 */
using System;

namespace BarModel
{
	public class NonatomicBoxException : Exception
	{
		public readonly BMBox Box;
		string m_message;

		public NonatomicBoxException (BMBox box, string msg)
		{
			Box = box;
			m_message = msg;
		}

		public override string Message{
			get{
				return m_message;
			}
		}

		public override string ToString ()
		{
			return m_message;
		}
	}
}
