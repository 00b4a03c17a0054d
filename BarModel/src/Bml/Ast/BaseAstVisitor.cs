/*
 * Default visitor in which every visit method does nothing and returns null, so a subclass
 * overrides only the node kinds it cares about.
 */
namespace BarModel.Bml.Ast
{
    public class BaseAstVisitor : IAstVisitor
    {
        /// <summary>
        /// None of these methods visits child nodes. A subclass that must walk into sub-nodes has
        /// to call Accept on them itself.
        /// </summary>
        public virtual object VisitAddBarNode(AddBarNode node, object data)
        { return null; }
        public virtual object VisitAddBoxLabelNode(AddBoxLabelNode node, object data)
        { return null; }
        public virtual object VisitAddBoxNode(AddBoxNode node, object data)
        { return null; }
        public virtual object VisitAddSideLabelNode(AddSideLabelNode node, object data)
        { return null; }
        public virtual object VisitBarNode(BarNode node, object data)
        { return null; }
        public virtual object VisitBarRefNode(BarRefNode node, object data)
        { return null; }
        public virtual object VisitBarRefIndexNode(BarRefIndexNode node, object data)
        { return null; }
        public virtual object VisitBinaryExpressionNode(BinaryExpressionNode node, object data)
        { return null; }
        public virtual object VisitBoxNode(BoxNode node, object data)
        { return null; }
        public virtual object VisitBoxLabelNode(BoxLabelNode node, object data)
        { return null; }
        public virtual object VisitBoxRefNode(BoxRefNode node, object data)
        { return null; }
        public virtual object VisitRatioConstraintNode(RatioConstraintNode node, object data)
        { return null; }
        public virtual object VisitAdditiveConstraintNode(AdditiveConstraintNode node, object data)
        { return null; }
        public virtual object VisitCopyBoxNode(CopyBoxNode node, object data)
        { return null; }
        public virtual object VisitCutBoxByRatioNode(CutBoxByRatioNode node, object data)
        { return null; }
        public virtual object VisitCutBoxFromSideNode(CutBoxFromSideNode node, object data)
        { return null; }
        /// <summary>
        /// A model node is not walked into here either, so visiting the root of a tree with this
        /// base class reaches no statements.
        /// </summary>
        public virtual object VisitModelNode(ModelNode node, object data)
        { return null; }
        public virtual object VisitNumberNode(NumberNode node, object data)
        { return null; }
        public virtual object VisitShiftBoxNode(ShiftBoxNode node, object data)
        { return null; }
        public virtual object VisitUpdateBoxNode(UpdateBoxNode node, object data)
        { return null; }
        public virtual object VisitStringNode(StringNode node, object data)
        { return null; }
        public virtual object VisitSymbolNode(SymbolNode node, object data)
        { return null; }
        /// <summary>
        /// A subclass that leaves a method unoverridden gets null for that node kind, and callers
        /// must accept null as a normal result.
        /// </summary>
        public virtual object VisitUnitNode(UnitNode node, object data)
        { return null; }
    }
}
