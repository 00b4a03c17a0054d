/*
 * Carries the node that broke the single-bar rule, with a fixed message.
 */
using System;
using BarModel.Bml.Ast;

namespace BarModel
{
	public class NonSingleBarException : Exception
	{
		public readonly BaseNode BarNode;

		public NonSingleBarException (BaseNode node)
		{
			BarNode = node;
		}

		public override string Message {
			get {
				return "Should be only one bar";
			}
		}
	}
}
