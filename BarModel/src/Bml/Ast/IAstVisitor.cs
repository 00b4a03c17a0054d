/*
 * Declares one visit method for each syntax-tree node kind, following the visitor pattern. Each
 * method takes the node and a caller-chosen data object and returns an object, so one
 * implementation can carry context down the tree and results back up. The node kinds cover adding
 * bars, boxes and labels, bar and box references, ratio and additive constraints, and the copy,
 * cut, shift and update box operations. They also cover expressions and literal numbers, strings,
 * symbols and units.
 */
namespace BarModel.Bml.Ast
{
	public interface IAstVisitor
	{
		object VisitAddBarNode(AddBarNode node, object data);
		object VisitAddBoxLabelNode(AddBoxLabelNode node, object data);
		object VisitAddBoxNode(AddBoxNode node, object data);
		object VisitAddSideLabelNode(AddSideLabelNode node, object data);
		object VisitBarNode(BarNode node, object data);
		object VisitBarRefNode(BarRefNode node, object data);
		object VisitBarRefIndexNode(BarRefIndexNode node, object data);
		object VisitBinaryExpressionNode(BinaryExpressionNode node, object data);
		object VisitBoxNode(BoxNode node, object data);
		object VisitBoxLabelNode(BoxLabelNode node, object data);
		object VisitBoxRefNode(BoxRefNode node, object data);
		object VisitRatioConstraintNode(RatioConstraintNode node, object data);
		object VisitAdditiveConstraintNode(AdditiveConstraintNode node, object data);
		object VisitCopyBoxNode(CopyBoxNode node, object data);
		object VisitCutBoxByRatioNode(CutBoxByRatioNode node, object data);
		object VisitCutBoxFromSideNode(CutBoxFromSideNode node, object data);
		object VisitModelNode(ModelNode node, object data);
		object VisitNumberNode(NumberNode node, object data);
		object VisitShiftBoxNode(ShiftBoxNode node, object data);
		object VisitUpdateBoxNode(UpdateBoxNode node, object data);
		object VisitStringNode(StringNode node, object data);
		object VisitSymbolNode(SymbolNode node, object data);
		object VisitUnitNode (UnitNode node, object data);
	}
}
