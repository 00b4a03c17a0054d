/*
 * Turns a parsed BML script into a BMModel by visiting one statement node at a time. Parse splits
 * and parses the source and clears the model. BuildStatement then applies one statement through
 * the Visit methods, which use nested resolver visitors to map bar, box and size expressions onto
 * model objects. The m_bars and m_boxes maps tie each add-bar and add-box node to the object it
 * created, so later references to that node find it, and Reset clears them along with the model.
 * Exceptions thrown while building are recorded rather than propagated, and Errors reports them
 * after the parser's errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using BarModel.Bml.Ast;

namespace BarModel
{
    /// <summary>
    /// Builds up a bar model from an AST created from a BML script.
    /// </summary>
    public class BMModelBuilder : IAstVisitor
    {
        BMModel m_model = new BMModel();
        /// <summary>
        /// Keyed by the AST node that created the bar, so a BarRefNode pointing at that node
        /// resolves through GetBar. Building the same node again overwrites its entry.
        /// </summary>
        Dictionary<AddBarNode, BMBar> m_bars = new Dictionary<AddBarNode, BMBar>();
        Dictionary<AddBoxNode, BMBox> m_boxes = new Dictionary<AddBoxNode, BMBox>();
        ModelNode m_modelNode;
        Bml.Lexer m_lexer;
        Bml.Parser m_parser;
        /// <summary>
        /// Errors raised while building statements; Reset clears them, so Parse and Build start
        /// with none.
        /// </summary>
        List<Exception> m_semanticErrors = new List<Exception>();

        /// <summary>
        /// Source split on '\n' by Parse, so a "\r\n" source keeps a trailing '\r' on each line.
        /// Null until Parse has run.
        /// </summary>
        string[] m_lines;

        public BMModelBuilder()
        {
            // setup the front-end for the model
            m_lexer = new Bml.Lexer();
            // The parser reads from this lexer, and both are created once here and reused by every
            // Parse call.
            m_parser = new Bml.Parser(m_lexer);
        }

        /// <summary>
        /// Gets the bar model that is being built.
        /// </summary>
        public BMModel Model { get { return m_model; } }

        /// <summary>
        /// Gets or sets the model node, which is the result of parsing the code.
        /// You can create model nodes using some other source if you want.
        /// </summary>
        public ModelNode ModelNode
        {
            get { return m_modelNode; }
            set { m_modelNode = value; }
        }

        /// <summary>
        /// One shared empty list handed out whenever no model node is set, so callers can iterate
        /// Statements without a null check.
        /// </summary>
        static List<StatementNode> m_emptyStatements = new List<StatementNode>();

        /// <summary>
        /// Gets the statements of the current script. If the
        /// script is null or invalid, an empty list will be
        /// returned.
        /// </summary>
        public List<StatementNode> Statements
        {
            get
            {
                if (m_modelNode != null)
                    return m_modelNode.Statements;
                else
                    return m_emptyStatements;
            }
        }
   
        /// <summary>
        /// Gets a list of syntax and semantic errors that occur while
        /// parsing or building the model.
        /// </summary>
        public List<Exception> Errors
        {
            get
            {
                // A new list is built on each call, with parser errors first and then build
                // errors, so the caller gets a list that later parses or builds do not change.
                List<Exception> e = new List<Exception>();
                e.AddRange(m_parser.Errors);
                e.AddRange(m_semanticErrors);
                return e;
            }
        }

        /// <summary>
        /// Resets the model and all aliases.
        /// </summary>
        public void Reset()
        {
            // Clearing the alias maps together with the model keeps GetBar and GetBox from
            // returning objects of a discarded model.
            m_model.Clear();
            m_bars.Clear();
            m_boxes.Clear();
            m_semanticErrors.Clear();
        }

        /// <summary>
        /// Parses the BML script into an AST. If there are errors
        /// this function will return false. You can check the Errors
        /// collection to view the errors.
        /// </summary>
        /// <param name="code">The BML script to parse.</param>
        /// <returns>True if the script was valid.</returns>
        public bool Parse(string code)
        {
            // Reset runs first, so the model, aliases and build errors of an earlier script are
            // gone, and the Errors count below holds no build errors from that script.
            Reset();
            m_lines = code.Split('\n');
            m_modelNode = m_parser.Parse(code);
            return Errors.Count == 0;
        }

        /// <summary>
        /// Builds a single statement of the AST created by Parse.
        /// If there are errors, you can view them using the
        /// Errors collection.
        /// </summary>
        public void BuildStatement(StatementNode node)
        {
            try
            {
                // Cleared for every statement, so ShiftedBox names only a box moved by this
                // statement; the execution engine reads it to wait longer after a shift.
                m_model.ShiftedBox = null;
                // MaxBoxSize is copied from the model node, so a model node must be set before
                // building. If it is null, the resulting exception is caught and recorded like any
                // other.
                m_model.MaxBoxSize = m_modelNode.MaxBoxSize;
                // Double dispatch: the node calls the Visit method for its own type, with null
                // data.
                node.Accept(this, null);
            }
            catch (Exception e)
            {
                // Any exception, whether a BML error from a resolver or a NotSupportedException,
                // is recorded and the statement is abandoned, so the caller can go on to the next
                // statement. Changes made before the throw are not undone.
                m_semanticErrors.Add(e);
            }
        }

        /// <summary>
        /// Parses and builds a whole script in one call. It returns false at once on parse errors
        /// without building anything; otherwise it builds every statement and returns true only if
        /// none of them failed. Parse resets again, which has no further effect.
        /// </summary>
        public bool Build(string code)
        {
            Reset();
            if (!Parse(code))
                return false;
            foreach (StatementNode s in Statements)
                BuildStatement(s);
            return m_semanticErrors.Count == 0;
        }

        /// <summary>
        /// Returns null instead of throwing when the node has not been built since the last Reset;
        /// the resolvers turn that null into an undefined-alias error.
        /// </summary>
        public BMBar GetBar(AddBarNode node)
        {
            if (m_bars.ContainsKey(node))
                return m_bars[node];
            else
                return null;
        }

        public BMBox GetBox(AddBoxNode node)
        {
            if (m_boxes.ContainsKey(node))
                return m_boxes[node];
            else
                return null;
        }

        public string[] Lines { get { return m_lines; } }

        #region IAstVisitor Members

        /// <summary>
        /// Statements are built one at a time through BuildStatement, so the model node itself is
        /// never visited here.
        /// </summary>
        public object VisitModelNode(ModelNode node, object data)
        {
            throw new NotSupportedException();
        }

        public object VisitAddBarNode(AddBarNode node, object data)
        {
            // The new bar is registered under its node so that later bar references to this
            // statement resolve to it.
            BMBar bar = m_model.AddBar();
            bar.Title = node.Title;
            m_bars[node] = bar;
            return null;
        }

        public object VisitAddBoxLabelNode(AddBoxLabelNode node, object data)
        {
            List<BMBox> boxes = ResolveBoxNode(node.BoxNode);
            if (boxes.Count == 0)
                throw new Bml.InvalidBoxSpecifierException(node.BoxNode.Token);

            // The label is attached to the bar of the first resolved box, even when the boxes span
            // a range.
            BMBar bar = boxes[0].Bar;
            BMBoxLabel label = new BMBoxLabel(node.Title, node.Position, boxes);

            // Size and alignment are copied only when both are given, so a size without an
            // alignment leaves the label with neither. For example, two boxes with both a size and
            // an alignment throw, while two boxes with only a size still get a plain label.
            if (node.Size != null)
            {
                if (node.Alignment != null)
                {
                    if (boxes.Count > 1)
                        throw new NonatomicBoxException(boxes[0], "Cannot align a sized box label to multiple boxes.");
                    label.Size = node.Size;
                    label.Alignment = node.Alignment;
                }
            }
           
            bar.AddLabel(label);

            return null;
        }

        public object VisitAddBoxNode(AddBoxNode node, object data)
        {
            // Only the first resolved bar receives the box, so a bar range from 1 to 3 adds the
            // box to bar 1 only.
            BarResolver resolver = new BarResolver();
            List<BMBar> bars = resolver.Resolve(this, node.BarNode);

            if (bars.Count == 0)
                throw new Bml.InvalidBarSpecifierException(node.BarNode.Token);
 
            BMBar bar = bars[0];
            // The size is resolved before AddBox, so an invalid size throws before anything is
            // added to the model.
            BMBoxSize boxSize = ResolveBoxSize(node.SizeNode);
            BMBox box = m_model.AddBox(bar, boxSize);
            // The box is registered before its inline label is built, and the new box is passed as
            // the visitor data so VisitBoxLabelNode knows which box to label.
            m_boxes[node] = box;

            // Fill colour and stroke style are applied only when the statement gives them;
            // otherwise the box keeps whatever AddBox set.
            if (node.FillColor != null)
                box.FillColor = node.FillColor;

            if (node.StrokeStyle != null)
                box.StrokeStyle = node.StrokeStyle.Value;

            if (node.BoxLabelNode != null)
                node.BoxLabelNode.Accept(this, box);

            return null;
        }

        public object VisitBoxLabelNode(BoxLabelNode node, object data)
        {
            // Expects the BMBox that VisitAddBoxNode passes as data; the label goes on that box's
            // bar and covers that single box.
            BMBox box = data as BMBox;
            string title = node.Title;
            BMLabelPosition position = node.Position;
            BMBoxLabel label = new BMBoxLabel(title, position, new List<BMBox> { box });
            box.Bar.AddLabel(label);
            return null;
        }

        public object VisitAddSideLabelNode(AddSideLabelNode node, object data)
        {
            // A side label may span several bars, for example a bar range, and it keeps the whole
            // resolved list.
            List<BMBar> bars = ResolveBarNode(node.BarNode);

            if (bars.Count == 0)
                throw new Bml.InvalidBarSpecifierException(node.BarNode.Token);
  
            BMSideLabel label = new BMSideLabel(node.Title, bars);
            m_model.AddSideLabel(label);

            return null;
        }

        public object VisitCutBoxByRatioNode(CutBoxByRatioNode node, object data)
        {
            // Each resolved box is cut with the same ratios inside its own bar, so a range of
            // three boxes gives three separate cuts.
            List<BMBox> boxes = ResolveBoxNode(node.BoxNode);

            if (boxes.Count == 0)
                throw new Bml.InvalidBoxSpecifierException(node.BoxNode.Token);

            foreach (BMBox box in boxes)
                m_model.CutBox(box.Bar, box, node.Ratios);
            return null;
        }

        public object VisitCutBoxFromSideNode(CutBoxFromSideNode node, object data)
        {
            List<BMBox> boxes = ResolveBoxNode(node.BoxNode);

            if (boxes.Count == 0)
                throw new Bml.InvalidBoxSpecifierException(node.BoxNode.Token);

            // The size is resolved once, so every box in the range is cut with the same size
            // object.
            BMBoxSize size = ResolveBoxSize(node.SizeNode);

            foreach (BMBox box in boxes)
                m_model.CutBox(box.Bar, box, node.Side, size);

            return null;
        }
    
        #region Shift Statements
        public object VisitShiftBoxNode(ShiftBoxNode node, object data)
        {
            // Both specifiers are resolved before the count checks, so an exception from either
            // resolver surfaces before those checks run.
            List<BMBox> boxes = ResolveBoxNode(node.BoxNode);
            List<BMBar> bars = ResolveBarNode(node.BarNode);

            if (boxes.Count == 0)
                throw new Bml.InvalidBoxSpecifierException(node.BoxNode.Token);

            // The target must be exactly one bar; a range of two bars is rejected.
            if (bars.Count != 1)
                throw new Bml.InvalidBarSpecifierException(node.BarNode.Token);

            // if the box we are shifting is already in this bar, throw an exception
            if (boxes[0].Bar == bars[0])
                throw new ShiftBoxToSameBarException(node.BoxNode, node.BarNode);

            // Only the first box's bar is compared with the target, and then all resolved boxes
            // are handed to ShiftBox together.
            m_model.ShiftBox(boxes, bars[0]);

            return null;
        }
        #endregion

        public object VisitUpdateBoxNode(UpdateBoxNode node, object data)
        {
            List<BMBox> boxes = ResolveBoxNode(node.BoxNode);
            if (boxes.Count == 0)
                throw new Bml.InvalidBoxSpecifierException(node.BoxNode.Token);

            // Only the attributes the statement gives are changed, on every resolved box. For
            // example, a fill colour alone leaves each box's stroke style as it was.
            foreach (BMBox box in boxes)
            {
                if (node.FillColor != null)
                    box.FillColor = node.FillColor;
                if (node.StrokeStyle != null)
                    box.StrokeStyle = node.StrokeStyle.Value;
            }

            return null;
        }
        #endregion

        #region Unimplemented Visit Methods

        /// <summary>
        /// These node kinds are handled by the resolver and constraint-builder visitors below.
        /// Reached as a statement, they throw NotSupportedException, which BuildStatement records
        /// as an error.
        /// </summary>
        public object VisitBarNode(BarNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitBarRefNode(BarRefNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitBarRefIndexNode(BarRefIndexNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitBinaryExpressionNode(BinaryExpressionNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitBoxNode(BoxNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitBoxRefNode(BoxRefNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitCopyBoxNode(CopyBoxNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitNumberNode(NumberNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitStringNode(StringNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitSymbolNode(SymbolNode node, object data)
        {
            throw new NotSupportedException();
        }
        public object VisitUnitNode(UnitNode node, object data)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Constraint Statements
        // builds the constraint  
        // (1/6)A + (1/5)B  = (1/4)C + (1/3)D
        // where A and B are boxes (or bar or set), 
        // and C and D are boxes (or bar or set)
        public object VisitRatioConstraintNode(RatioConstraintNode node, object data)
        {
            // A fresh builder is made for each statement, since each builder gathers its items
            // into its own constraint object.
            RatioConstraintBuilder builder = new RatioConstraintBuilder(this, m_model);
            BMRatioConstraint constraint = builder.Build(node);
            m_model.AddConstraint(constraint);
            return null;
        }

        // builds constraints such as
        // A + a = B + b; A,B are boxes or box references in the context,
        // a,b are numbers
        public object VisitAdditiveConstraintNode(AdditiveConstraintNode node, object data)
        {
            AdditiveConstraintBuilder builder = new AdditiveConstraintBuilder(this, m_model);
            BMAdditiveConstraint constraint = builder.Build(node);
            m_model.AddConstraint(constraint);
            return null;
        }
        #endregion
        #region Utility Methods
        /// <summary>
        /// Collects the bars that a bar expression names into m_bars. Each instance serves a single
        /// Resolve call, because the list is never cleared.
        /// </summary>
        class BarResolver : BaseAstVisitor
        {
            BMModelBuilder m_builder;
            List<BMBar> m_bars = new List<BMBar>();
            internal List<BMBar> Resolve(BMModelBuilder builder, BaseNode bn)
            {
                m_builder = builder;
                bn.Accept(this, null);
                return m_bars;
            }

            public override object VisitBarNode(BarNode node, object data)
            {
                // Bar indices are 1-based and inclusive. With three bars, a range from 2 to 3
                // yields Bars[1] and Bars[2], while a range reaching 4 throws an invalid-bar
                // error.
                for (int i = node.FirstBarIndex; i <= node.LastBarIndex; i++)
                {
                    if (i - 1 < m_builder.Model.Bars.Count)
                    {
                        m_bars.Add(m_builder.Model.Bars[i-1]);
                    }
                    else
                    {
                        throw new Bml.InvalidBarSpecifierException(node.Token);
                    }
                }
                return null;
            }

            public override object VisitBarRefNode(BarRefNode node, object data)
            {
                // An alias resolves only if its add-bar statement has been built since the last
                // Reset.
                BMBar bar = m_builder.GetBar(node.AddBarNode);
                if (bar == null)
                    throw new Bml.UndefinedBarAliasException(node.Token);

                m_bars.Add(bar);
                return null;
            }
        }

        
        /// <summary>
        /// Collects boxes into m_boxes. A whole-bar form stands for the bar's root box, and the
        /// index forms pick atomic boxes.
        /// </summary>
        class BoxResolver : BaseAstVisitor
        {
            BMModelBuilder m_builder;
            List<BMBox> m_boxes = new List<BMBox>();

            internal List<BMBox> Resolve(BMModelBuilder builder, BaseNode node)
            {
                m_builder = builder;
                node.Accept(this, null);
                return m_boxes;
            }

            public override object VisitBoxNode(BoxNode node, object data)
            {
                // BarIndex is 1-based, so with two bars, bar 3 is rejected here.
                if (node.BarIndex - 1 >= m_builder.Model.Bars.Count)
                    throw new Bml.InvalidBoxSpecifierException(node.Token);

                BMBar bar = m_builder.Model.Bars[node.BarIndex - 1];

                // Box indices count the bar's atomic boxes, not its root. For example, atomic
                // boxes a, b and c with a range from 2 to 3 give b and c, while a range from 2 to
                // 4 throws.
                List<BMBox> boxes = bar.AtomicBoxes;

                if (node.IsOverallBox)
                {
                    m_boxes.Add(bar.RootBox);
                }
                else
                {
                    for (int i = node.FirstBoxIndex; i <= node.LastBoxIndex; i++)
                    {
                        if (i - 1 < boxes.Count)
                        {
                            m_boxes.Add(boxes[i - 1]);
                        }
                        else
                        {
                            throw new Bml.InvalidBoxSpecifierException(node.Token);
                        }
                    }
                }
                return null;
            }

            public override object VisitBoxRefNode(BoxRefNode node, object data)
            {
                BMBox box = m_builder.GetBox(node.AddBoxNode);
                if (box == null)
                    throw new Bml.UndefinedBoxAliasException(node.Token);

                m_boxes.Add(box);
                return null;
            }

            public override object VisitBarNode(BarNode node, object data)
            {
                // A bar used where a box is expected must name exactly one bar, and its root box
                // stands for the whole bar.
                List<BMBar> bars = m_builder.ResolveBarNode(node);
                if (bars.Count == 0)
                    throw new Bml.UndefinedBarAliasException(node.Token);

                if (bars.Count > 1)
                    throw new NonSingleBarException(node);

                m_boxes.Add(bars[0].RootBox);
                return null;
            }

        
            public override object VisitBarRefNode(BarRefNode node, object data)
            {
                BMBar bar = m_builder.GetBar(node.AddBarNode);
                if (bar == null)
                    throw new Bml.UndefinedBarAliasException(node.Token);

                m_boxes.Add(bar.RootBox);
                return null;
            }

           
            /// <summary>
            /// Uses the same 1-based atomic-box indexing as VisitBoxNode, but on the aliased bar.
            /// </summary>
            public override object VisitBarRefIndexNode(BarRefIndexNode node, object data)
            {
                BMBar bar = m_builder.GetBar(node.AddBarNode);
                if (bar == null)
                    throw new Bml.UndefinedBarAliasException(node.Token);

                List<BMBox> boxes = bar.AtomicBoxes;

                for (int i = node.FirstBoxIndex; i <= node.LastBoxIndex; i++)
                {
                    if (i - 1 < boxes.Count)
                    {
                        m_boxes.Add(boxes[i - 1]);
                    }
                    else
                    {
                        throw new Bml.InvalidBoxSpecifierException(node.Token);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Maps a size expression to a BMBoxSize. Numbers give constant sizes; box and bar
        /// expressions give the size of the first resolved box; strings, symbols and units go to
        /// GetUnknownSize on the model.
        /// </summary>
        class SizeResolver : BaseAstVisitor
        {
            internal BMBoxSize Resolve(BMModelBuilder builder, BaseNode node)
            {
                // The builder is set before dispatch because the Visit methods read it. The result
                // is cast, so each node kind handled here returns a BMBoxSize.
                m_builder = builder;
                return (BMBoxSize)node.Accept(this, null);
            }

            public override object VisitNumberNode(NumberNode node, object data)
            {
                // BML numbers use a decimal point whatever the machine's culture.
                return new BMConstantBoxSize(double.Parse(node.Token.Text, CultureInfo.InvariantCulture));
            }

            /// <summary>
            /// For a range of boxes, only the first box's size is taken.
            /// </summary>
            public override object VisitBoxNode(BoxNode node, object data)
            {
                BoxResolver resolver = new BoxResolver();
                List<BMBox> boxes = resolver.Resolve(m_builder, node);
                if(boxes.Count == 0)
                    throw new Bml.InvalidBoxSpecifierException(node.Token);
                
                return boxes[0].BoxSize;
            }

            public override object VisitBoxRefNode(BoxRefNode node, object data)
            {
                List<BMBox> boxes = m_builder.ResolveBoxNode(node);

                if (boxes.Count == 0)
                    throw new Bml.UndefinedBoxAliasException(node.Token);

                return boxes[0].BoxSize;
            }

            /// <summary>
            /// A bar used as a size means its root box's size, and more than one bar is rejected.
            /// </summary>
            public override object VisitBarNode(BarNode node, object data)
            {
                List<BMBar> bars = m_builder.ResolveBarNode(node);
                if (bars.Count == 0)
                    throw new Bml.UndefinedBarAliasException(node.Token);

                if (bars.Count > 1)
                    throw new NonSingleBarException(node);

                return bars[0].RootBox.BoxSize;
            }

            public override object VisitBarRefNode(BarRefNode node, object data)
            {
                List<BMBar> bars = m_builder.ResolveBarNode(node);
                if (bars.Count == 0)
                    throw new Bml.UndefinedBoxAliasException(node.Token);

                return bars[0].RootBox.BoxSize;
            }

            public override object VisitBarRefIndexNode(BarRefIndexNode node, object data)
            {
                List<BMBox> boxes = m_builder.ResolveBoxNode(node);
                if (boxes.Count == 0)
                    throw new Bml.UndefinedBoxAliasException(node.Token);

                return boxes[0].BoxSize;
            }

            public override object VisitStringNode(StringNode node, object data)
            {
                // Quotes are stripped, so the string "x" and the symbol x pass the same key to
                // GetUnknownSize.
                string key = node.Token.Text.Replace("\"","");
                return m_builder.Model.GetUnknownSize(key, 1.0, true);
            }

            public override object VisitSymbolNode(SymbolNode node, object data)
            {
                return m_builder.Model.GetUnknownSize(node.Token.Text, 1.0, true);
            }

            public override object VisitUnitNode(UnitNode node, object data)
            {
                // A unit passes its own number in place of the 1.0 that strings and symbols pass.
                return m_builder.Model.GetUnknownSize(node.Symbol, node.Number, true);
            }

            // state
            BMModelBuilder m_builder;
        }

        /// <summary>
        /// A fresh resolver is made for each call, since resolvers keep their results in instance
        /// lists.
        /// </summary>
        public List<BMBar> ResolveBarNode(BaseNode bn) 
        {
            BarResolver resolver = new BarResolver();
            return resolver.Resolve(this, bn);
        }

        /// <summary>
        /// A fresh resolver is made for each call for the same reason: BoxResolver accumulates into
        /// its own list.
        /// </summary>
        public List<BMBox> ResolveBoxNode(BaseNode bn)
        {
            BoxResolver resolver = new BoxResolver();
            return resolver.Resolve(this, bn);
        }

        public BMBoxSize ResolveBoxSize(BaseNode sizeNode)
        {
            SizeResolver resolver = new SizeResolver();
            return resolver.Resolve(this, sizeNode);
        }
        #endregion
        #region Constraint Builders
        /// <summary>
        /// Pairs each box expression with the ratio at the same index. Ratios must be at least as
        /// long as Boxes, or the indexing throws.
        /// </summary>
        class RatioConstraintBuilder : BaseAstVisitor
        {
            // results
            BMRatioConstraint m_constraint = new BMRatioConstraint();

            // shared state
            BMModelBuilder m_modelBuilder;
            BMModel m_model;

            internal RatioConstraintBuilder(BMModelBuilder modelBuilder, BMModel model)
            {
                m_modelBuilder = modelBuilder;
                m_model = model;
            }

            internal BMRatioConstraint Build(RatioConstraintNode node)
            {
                List<ExpressionNode> boxes = node.Boxes;
                List<double> ratios = node.Ratios;
                for (int i = 0; i < boxes.Count; i++)
                {
                    // Any box form is accepted for each term, including a whole bar, which
                    // resolves to its root box.
                    List<BMBox> b = m_modelBuilder.ResolveBoxNode(boxes[i]);
                    if (b.Count == 0)
                        throw new Bml.InvalidBoxSpecifierException(boxes[i].Token);

                    double ratio = ratios[i];

                    m_constraint.AddItem(b, ratio);
                    
                }
                return m_constraint;
            }
        }

        /// <summary>
        /// Walks both sides of the equation with the visitor data carrying a sign: +1 on the left
        /// and -1 on the right. Boxes are added as items with that sign, and numbers are added as
        /// constants with the opposite sign.
        /// </summary>
        class AdditiveConstraintBuilder : BaseAstVisitor
        {
            BMAdditiveConstraint m_constraint = new BMAdditiveConstraint();

            BMModelBuilder m_modelBuilder;
            BMModel m_model;

            internal AdditiveConstraintBuilder(BMModelBuilder modelBuilder, BMModel model)
            {
                m_modelBuilder = modelBuilder;
                m_model = model;
            }

            /// <summary>
            /// Example: for A + 3 = B - 2, the left side adds A with +1 and the constant -3. On the
            /// right, B is added with -1, and because minus flips the sign to +1, the constant -2
            /// is added.
            /// </summary>
            internal BMAdditiveConstraint Build(AdditiveConstraintNode node)
            {
                node.Left.Accept(this, 1); // left is 1
                node.Right.Accept(this, -1); // right is -1
                return m_constraint;
            }

            void TrySetBoxSize(BMAdditiveConstraint.Item item, double size)
            {
                // try to set the size of the box if it's not already set.
                if (item.Boxes.Count == 1)
                {
                    BMBox box = item.Boxes[0];
                    if (box.SizeType == BMSizeType.Unknown)
                        box.Size = size;
                }
            }

            double GetBoxSize(BMAdditiveConstraint.Item item)
            {
                double total = 0.0;
                foreach (BMBox b in item.Boxes)
                    total += b.Size;
                return total;
            }

            public override object VisitBinaryExpressionNode(BinaryExpressionNode node, object data)
            {
                node.Left.Accept(this, data);
                switch (node.Op)
                {
                    case BinaryExpressionNode.Operator.Plus:
                        node.Right.Accept(this, data);
                        break;

                    case BinaryExpressionNode.Operator.Minus:
                        // Minus negates the sign only for the right operand; the left operand
                        // keeps the incoming sign.
                        int sign = -(int)data;
                        node.Right.Accept(this, sign);
                        break;

                    default:
                        // Only plus and minus are accepted between terms of an additive
                        // constraint.
                        throw new Bml.UnexpectedTokenException(node.Token);
                    
                }
                return null;
            }

            public override object VisitBoxNode(BoxNode node, object data)
            {
                int which = (int)data;
                List<BMBox> boxes = m_modelBuilder.ResolveBoxNode(node);
                if(boxes.Count == 0)
                    throw new Bml.InvalidBoxSpecifierException(node.Token);

                m_constraint.AddItem(boxes, which);
                return true;
            }

            public override object VisitNumberNode(NumberNode node, object data)
            {
                int which = (int)data;

                // we don't care whether it is 1 or -1 since
                // the types of constructs we're accepting
                // here are limited
                m_constraint.AddConstant(-node.Number*which);
                return false;
            }

            public override object VisitBarRefNode(BarRefNode node, object data)
            {
                int which = (int)data;
                List<BMBar> bars = m_modelBuilder.ResolveBarNode(node);
                if(bars.Count == 0)
                    throw new Bml.InvalidBarSpecifierException(node.Token);

                // A bar alias stands for the root box of the first resolved bar.
                m_constraint.AddItem(bars[0].RootBox, which);
                return true;
            }

            public override object VisitBoxRefNode(BoxRefNode node, object data)
            {
                int which = (int)data;
                List<BMBox> boxes = m_modelBuilder.ResolveBoxNode(node);
                if (boxes.Count == 0)
                    throw new Bml.InvalidBoxSpecifierException(node.Token);

                m_constraint.AddItem(boxes, which);
                return true;
            }

            public override object VisitBarRefIndexNode(BarRefIndexNode node, object data)
            {
                int which = (int)data;
                List<BMBox> boxes = m_modelBuilder.ResolveBoxNode(node);
                if (boxes.Count == 0)
                    throw new Bml.InvalidBoxSpecifierException(node.Token);

                m_constraint.AddItem(boxes, which);
                return true;
            }
        }
        #endregion

    }
}
