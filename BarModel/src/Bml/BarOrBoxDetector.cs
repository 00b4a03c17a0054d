/*
 * Classifies a node as a box, a bar, or both by visiting it. Both flags are cleared before each
 * query so that earlier calls do not leak into the result. Nodes without an override here leave
 * both flags false.
 */
using BarModel.Bml.Ast;

namespace BarModel.Bml
{
    internal class BarOrBoxDetector : BaseAstVisitor
    {
        private bool m_isBox = false;
        private bool m_isBar = false;

        public bool IsBox(BaseNode node)
        {
            m_isBox = false;
            m_isBar = false;

            node.Accept(this, null);
            return m_isBox;
        }

        public bool IsBar(BaseNode node)
        {
            m_isBox = false;
            m_isBar = false;
            
            node.Accept(this, null);
            return m_isBar;
        }

        public override object VisitBarNode(BarNode node, object data)
        {
            m_isBar = true;
            // A bar node also counts as a box only when its range covers one bar. For example,
            // first index 2 and last index 2 gives a box, while 2 to 3 does not.
            m_isBox = node.FirstBarIndex == node.LastBarIndex;

            return null;
        }

        public override object VisitBarRefIndexNode(BarRefIndexNode node, object data)
        {
            m_isBox = true;
            m_isBar = false;

            return null;
        }

        public override object VisitBarRefNode(BarRefNode node, object data)
        {
            // A plain bar reference is treated as both a bar and a box.
            m_isBar = true;
            m_isBox = true;

            return null;
        }

        public override object VisitBoxNode(BoxNode node, object data)
        {
            m_isBox = true;
            m_isBar = false;

            return null;
        }

        public override object VisitBoxRefNode(BoxRefNode node, object data)
        {
            m_isBox = true;
            m_isBar = false;

            return null;
        }
    }
}
