/*
 * Signals an attempt to shift a box onto the bar it is already in, keeping both the box node and
 * the bar node.
 */
using System;
using BarModel.Bml.Ast;

namespace BarModel
{
	public class ShiftBoxToSameBarException : Exception
	{
		/// <summary>
		/// Both nodes are kept, but only the bar node supplies the position shown by ToString.
		/// </summary>
		public readonly BaseNode BoxNode;
		public readonly BaseNode BarNode;

		public ShiftBoxToSameBarException (BaseNode boxNode, BaseNode barNode)
		{
			BoxNode = boxNode;
			BarNode = barNode;
		}

		/// <summary>
		/// Message has no position; ToString adds one.
		/// </summary>
		public override string Message {
			get {
				return "Cannot shift a box to the same bar";
			}
		}

		public override string ToString ()
		{
			// Position comes from the bar node; stored zero-based, it is shown one-based.
			return String.Format ("Cannot shift a box to the same bar at line {0} column {1}",
			                      BarNode.Token.Line + 1, BarNode.Token.Column + 1);
		}

	}
}
