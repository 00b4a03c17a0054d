/*
 * Parses bar-model source text into a ModelNode syntax tree by recursive descent, one line per
 * statement, over tokens from a Lexer that is re-tokenized for every line. Parse drives the line
 * loop, ParseStatement picks the statement kind from the first one or two tokens, and the helpers
 * for statements, properties, expressions and box or bar references all advance the one shared
 * lexer with LookAhead, NextToken and Consume. Aliases declared by "add bar ... as" and "add box
 * ... as" go into two dictionaries that later lines consult, so an alias is visible only after its
 * declaring line has parsed. A malformed line throws; Parse records the exception, moves to the
 * next line, and returns null if any line failed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BarModel.Bml.Ast;

namespace BarModel.Bml
{
    public partial class Parser
    {
        /// <summary>
        /// Shared by every method: ParseStatement calls Tokenize on it for each line, and the
        /// helpers then read the current token with NextToken or LookAhead(0), peek further with
        /// LookAhead(n), and advance with Consume.
        /// </summary>
        private Lexer m_lexer;
        /// <summary>
        /// Replaced at the start of each Parse; besides collecting statements it receives
        /// SetKnownBoxSize calls from SizeProperty whenever a "size=" gives a plain number.
        /// </summary>
        private ModelNode m_modelNode = new ModelNode();
        /// <summary>
        /// Cleared rather than replaced by Parse, so a list obtained earlier from Errors is emptied
        /// and refilled by the next call.
        /// </summary>
        private List<Exception> m_errors = new List<Exception>();
        /// <summary>
        /// Aliases are stored lower-cased, so lookups are case-insensitive; each Parse call starts
        /// with none.
        /// </summary>
        private Dictionary<string, AddBarNode> m_barAliases = new Dictionary<string, AddBarNode>();
        /// <summary>
        /// Same lower-cased, per-Parse rules as the bar aliases. Every lookup that accepts both
        /// kinds tries this dictionary first, so a name declared both as a box alias and a bar
        /// alias resolves to the box.
        /// </summary>
        private Dictionary<string, AddBoxNode> m_boxAliases = new Dictionary<string, AddBoxNode>();
        /// <summary>
        /// Static, so one detector instance is shared by all Parser objects; AddLabel uses it to
        /// decide whether a resolved bar-alias reference counts as a bar.
        /// </summary>
        private static BarOrBoxDetector m_barBoxDetector = new BarOrBoxDetector();

        /// <summary>
        /// The lexer is kept for the parser's lifetime and reused across Parse calls.
        /// </summary>
        public Parser(Lexer lexer)
        {
            m_lexer = lexer;
        }

        /// <summary>
        /// After a Parse it holds one exception per failed line, and is empty when every line
        /// parsed.
        /// </summary>
        public List<Exception> Errors { get { return m_errors; } }

        /// <summary>
        /// Each non-empty line is parsed on its own inside a try block, so an error on one line
        /// does not stop the lines after it. Statements are added to the model in line order.
        /// </summary>
        public ModelNode Parse(string code)
        {
            // Null or empty input throws straight to the caller instead of being recorded in
            // Errors; text made only of whitespace passes and yields a model with no statements.
            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentException("The code should not be null or empty");
            }

            // All per-call state is reset here, so aliases and statements from an earlier Parse
            // cannot leak into this one.
            m_errors.Clear();
            m_modelNode = new ModelNode();
            m_barAliases.Clear();
            m_boxAliases.Clear();
            // Only '\n' splits lines; a trailing '\r' from CRLF text is removed by the Trim below.
            // Empty lines are kept, so the index i is the line in the editor: with "a\n\nb" line
            // "b" is reported as index 2.
            string[] lines = code.Split('\n');

            // parse statements in each line
            //
            for (int i = 0; i < lines.Length; i++)
            {
                // Any exception type is caught, including FormatException or OverflowException
                // from the number parsing in the helpers, and recorded; the loop then goes on with
                // the next line.
                try
                {
                    string line = lines[i].Trim();

                    // skip empty lines
                    //
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    // parse a statement
                    //
                    StatementNode statementNode = ParseStatement(line, i);
                    if (statementNode != null)
                    {
                        // ParseStatement returns null when the line's first token is EOL, and such
                        // lines add nothing.
                        m_modelNode.AddStatement(statementNode);
                    }
                }
                catch (Exception e)
                {
                    m_errors.Add(e);
                }
            }

            // if the parser failes to parse the code, return null
            //
            if (m_errors.Count > 0)
            {
                // Statements from the lines that did parse are discarded as well: a single error
                // makes the whole result null.
                return null;
            }

            return m_modelNode;
        }

        /// <summary>
        /// Public and usable alone, but it works against whatever model and alias dictionaries the
        /// last Parse set up. lineNumber is handed to the lexer for token positions.
        /// </summary>
        public StatementNode ParseStatement(string line, int lineNumber)
        {
            StatementNode statementNode = null;

            // Replaces the lexer's tokens with this line's tokens; every helper called below reads
            // only from them.
            m_lexer.Tokenize(line, lineNumber);

            // statement -> add-stmt |
            //              cut-stmt |
            //              copy-stmt |
            //              shift-stmt |
            //              update-stmt | constraint
            //
            switch (m_lexer.LookAhead(0))
            {
                case TokenType.Add:
                    // "add" alone does not pick a statement, so the second token is peeked at;
                    // nothing is consumed first, and each helper starts on the "add" token.
                    switch (m_lexer.LookAhead(1))
                    {
                        case TokenType.Bar:
                            statementNode = AddBar();
                            break;
                        case TokenType.Box:
                            statementNode = AddBox();
                            break;
                        case TokenType.Label:
                            statementNode = AddLabel();
                            break;
                        // A property word right after "add" gets a hint: "add size=..." reports
                        // that "box" is missing and "add title=..." that "label" is missing, both
                        // at the token after "add".
                        case TokenType.Size:
                            m_lexer.Consume();
                            throw new MissingTokenException(m_lexer.NextToken(), "box");
                        case TokenType.Title:
                            m_lexer.Consume();
                            throw new MissingTokenException(m_lexer.NextToken(), "label");
                        default:
                            m_lexer.Consume();
                            throw new MissingTokenException(m_lexer.NextToken(), "bar, box, or label");
                    }
                    break;
                case TokenType.Cut:
                    statementNode = CutBox();
                    break;
                case TokenType.Copy:
                    statementNode = CopyBox();
                    break;
                case TokenType.Shift:
                    statementNode = ShiftBox();
                    break;
                case TokenType.Update:
                    statementNode = UpdateBox();
                    break;
                // A line that starts with a box reference, a parenthesis or a name is a
                // constraint; Constraint then chooses the ratio or additive form. A line starting
                // with a number falls to the default branch.
                case TokenType.Box:
                case TokenType.LeftParen:
                case TokenType.Symbol:
                    statementNode = Constraint();
                    break;
                case TokenType.EOL: // empty line
                    break;
                default: // unknown token
                    throw new UnexpectedTokenException(m_lexer.NextToken());
            }

            return statementNode;
        }

        // statement       -> add-bar-stmt
        // add-bar-stmt -> "add" "bar" [ title ] [ alias ]
        //
        private AddBarNode AddBar()
        {
            // The node carries the "add" token's position. The Consume here skips "add" and the
            // one after the node is built skips "bar", leaving the lexer on the first argument.
            // Arguments may come in any order and may repeat; a later title replaces an earlier
            // one.
            Token token = m_lexer.NextToken();
            m_lexer.Consume();  // consume "add" and "bar"
            AddBarNode addBarNode = new AddBarNode(token);

            // parse add-bar arguments
            //
            m_lexer.Consume();
            // Every case either consumes what it reads or throws, so the loop advances until EOL.
            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                switch (token.Type)
                {
                    case TokenType.Title: // title definition
                        addBarNode.Title = TitleProperty();
                        break;
                    // "as" followed by something other than a name only skips "as", and the loop
                    // handles the next token: "as title=x" still sets the title, while "as 5"
                    // raises UnexpectedTokenException.
                    case TokenType.As: // alias
                        m_lexer.Consume();
                        Token nameToken = m_lexer.NextToken();
                        if (nameToken.Type == TokenType.Symbol)
                        {
                            addBarNode.Alias = nameToken.Text;
                            m_lexer.Consume();
                        }
                        break;
                    default:  // unknown token
                        throw new UnexpectedTokenException(token);
                }
            }

            // The alias is registered only after the whole line parsed, so a failing line declares
            // nothing. Keys are lower-cased and a repeated alias overwrites the earlier entry, so
            // later lines refer to the newer bar.
            if (!string.IsNullOrEmpty(addBarNode.Alias))
            {
                // save the add-bar node, if it has an alias
                //
                m_barAliases[addBarNode.Alias.ToLower()] = addBarNode;
            }

            return addBarNode;
        }

        //
        // statement     -> add-box-stmt
        // add-box-stmt -> "add" "box" size to bar [ title ] [ alias ] [ label ]
        //
        private AddBoxNode AddBox()
        {
            // sizeToken and barToken record whether "size=" and "to" were seen, since the
            // arguments may come in any order.
            Token token = m_lexer.NextToken();
            Token sizeToken = null;
            Token barToken = null;
            m_lexer.Consume();  // consume "add" and "box"
            AddBoxNode addBoxNode = new AddBoxNode(token);

            // parse add-box arguments
            //
            m_lexer.Consume();
            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                switch (token.Type)
                {
                    case TokenType.Size: // size of a box
                        addBoxNode.SizeNode = SizeProperty();
                        sizeToken = token;
                        break;
                    case TokenType.FillColor:
                        addBoxNode.FillColor = ColorProperty();
                        break;
                    case TokenType.StrokeStyle:
                        addBoxNode.StrokeStyle = StrokeStyleProperty();
                        break;
                    // bar where the new box is added
                    //
                    case TokenType.To:
                        // After "to", GetBarNode consumes a bar reference such as "bar[1]" or a
                        // bar alias; barToken keeps the "to" token for the checks after the loop.
                        m_lexer.Consume();
                        BaseNode barNode = GetBarNode();
                        addBoxNode.BarNode = barNode;
                        barToken = token;
                        break;
                    case TokenType.As: // box alias
                        m_lexer.Consume();
                        Token nameToken = m_lexer.NextToken();
                        if (nameToken.Type == TokenType.Symbol)
                        {
                            addBoxNode.Alias = nameToken.Text;
                            m_lexer.Consume();
                        }
                        break;
                    // "with" must be followed by "label". BoxLabel then reads title= and position=
                    // and stops at the first other token, which this loop handles next: in "with
                    // label title=a position=above as x" the alias is set here after BoxLabel
                    // returns.
                    case TokenType.With://label
                        m_lexer.Consume();
                        Token nextToken = m_lexer.NextToken();
                        if (nextToken.Type != TokenType.Label)
                        {
                            throw new MissingTokenException(nextToken, "label");
                        }
                        m_lexer.Consume();
                        addBoxNode.BoxLabelNode = BoxLabel();
                        break;
                    default:
                        // Reports the current token, the one that matched no argument keyword.
                        throw new UnexpectedTokenException(m_lexer.NextToken());
                }
            }

            // "to bar" is mandatory
            if (barToken == null)
            {
                // Reported at the token where the loop stopped, normally EOL.
                throw new MissingTokenException(token, "to bar");
            }

            // set empty size to box 
            if (sizeToken == null)
            {
                // With no size given the box gets a SymbolNode with empty text placed at the "to"
                // keyword, so SizeNode is set on every node this method returns.
                addBoxNode.SizeNode = new SymbolNode(
                    new Token { Text = "", Line = barToken.Line, Column = barToken.Column });
            }

            // save the add-box node, if the box has an alias
            //
            if (!string.IsNullOrEmpty(addBoxNode.Alias))
            {
                // Registered only once the line has parsed fully, like bar aliases: lower-cased,
                // with a repeat overwriting the earlier box.
                m_boxAliases[addBoxNode.Alias.ToLower()] = addBoxNode;
            }

            return addBoxNode;
        }


        //
        // box-label -> "label" [position] [title] 
        //
        private BoxLabelNode BoxLabel()
        {
            // The node takes the token right after "label". Both title and position are required;
            // title is checked first, and either error points at the token where the loop stopped,
            // which may be EOL or an argument that belongs to the add-box statement.
            BoxLabelNode boxLabelNode = new BoxLabelNode(m_lexer.NextToken());
            bool titleSet = false;
            bool positionSet = false;

            // box-label args
            //
            Token token = null;
            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                // title
                //
                if (token.Type == TokenType.Title) // title definition
                {
                    boxLabelNode.Title = TitleProperty();
                    titleSet = true;
                }
                // position
                //
                else if (token.Type == TokenType.Position)
                {
                    boxLabelNode.Position = LabelPositionProperty();
                    positionSet = true;
                }
                else // unknown or complicated label
                {
                    break;
                }
            }

            if (!titleSet)
            {
                throw new PropertyNotSpecifiedException(token, "title");
            }
            else if (!positionSet)
            {
                throw new PropertyNotSpecifiedException(token, "position");
            }

            return boxLabelNode;
        }

        //
        // statement     -> add-label-stmt
        // add-label-stmt -> "add" "label" "to" (bar|box|ref)  "title=" title [ position ] [size] [alignment]
        //
        private AddLabelNode AddLabel()
        {
            // After these two Consume calls the lexer sits on the first argument, so "to" is read
            // inside the loop like any other argument, in any position. The defaults Above, 0 and
            // Left matter only for a box label, and the flags record which properties the line
            // gave.
            Token addLabelToken = m_lexer.NextToken();
            m_lexer.Consume();  // consume "add" and "label"
            m_lexer.Consume();  // consume "to"
            string title = null;
            BMLabelPosition position = BMLabelPosition.Above;
            double size = 0;
            BMLabelAlignment alignment = BMLabelAlignment.Left;
            BaseNode barNode = null;
            BaseNode boxNode = null;
            bool titleNotGivenFlag = true;
            bool positionNotGivenFlag = true;
            bool sizeGivenFlag = false;
            bool alignmentGivenFlag = false;

            // parse arguments for the ADD LABEL command
            Token token;
            Token nameToken = null;
            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                switch (token.Type)
                {
                    case TokenType.Title: // title definition
                        title = TitleProperty();
                        titleNotGivenFlag = false;
                        break;
                    case TokenType.Position:
                        position = LabelPositionProperty();
                        positionNotGivenFlag = false;
                        break;
                    case TokenType.Size:
                        size = LabelSizeProperty();
                        sizeGivenFlag = true;
                        break;
                    case TokenType.Alignment:
                        alignment = LabelAlignmentProperty();
                        alignmentGivenFlag = true;
                        break;
                    case TokenType.To: // "to" -- label destination             
                        // The destination token is consumed before it is inspected. "bar" and
                        // "box" go to the index parsers, which expect "[" next. A name resolves as
                        // a box alias first, then as a bar alias; a name matching neither, or any
                        // other token, leaves both nodes unset, and the checks after the loop
                        // report it.
                        m_lexer.Consume();
                        nameToken = m_lexer.NextToken();
                        m_lexer.Consume();

                        switch (nameToken.Type)
                        {
                            case TokenType.Bar:
                                barNode = GetBarIndexNode(nameToken);
                                break;
                            case TokenType.Box:
                                boxNode = GetBoxIndexNode(nameToken);
                                break;
                            case TokenType.Symbol:
                                string refNodeName = nameToken.Text.ToLower();

                                if (m_boxAliases.ContainsKey(refNodeName))
                                {
                                    boxNode = GetBoxRefNode(nameToken, refNodeName);
                                }
                                else if (m_barAliases.ContainsKey(refNodeName))
                                {
                                    barNode = GetBarRefNode(nameToken, refNodeName);

                                    // A bar-alias reference that the detector does not classify as
                                    // a bar is moved over and handled as a box target.
                                    if (!m_barBoxDetector.IsBar(barNode))
                                    {
                                        boxNode = barNode;
                                        barNode = null;
                                    }
                                }

                                break;
                        }

                        break;
                    default:  // unknown token
                        throw  new UnexpectedTokenException(token);
                }
            }

            // title is mandatory
            if (titleNotGivenFlag)
            {
                throw new PropertyNotSpecifiedException(addLabelToken, "Title");
            }
            
            // A bar target wins if repeated "to" arguments set both. A side label stores only the
            // title and the bar; position, size and alignment are still parsed for syntax but not
            // kept.
            if(barNode != null)
            {
                // Create AddSideLabelNode
                AddSideLabelNode addLabelNode = new AddSideLabelNode(addLabelToken);
                // set properties
                addLabelNode.Title = title;
                addLabelNode.BarNode = barNode;

                return addLabelNode;
            }
            // box is specified
            else if (boxNode != null)
            {
                // position is mandatory
                if (positionNotGivenFlag)
                {
                    throw new PropertyNotSpecifiedException(addLabelToken, "Position");
                }

                // Create AddBoxLabelNod
                AddBoxLabelNode addLabelNode = new AddBoxLabelNode(addLabelToken);
                // set properties
                addLabelNode.Title = title;
                addLabelNode.Position = position;
                // Size and alignment go together: "size=12 alignment=left" sets both, either one
                // alone throws naming the other, and giving neither leaves the node's own
                // defaults.
                addLabelNode.BoxNode = boxNode;

                // both size and alignment have to be set
                if (sizeGivenFlag && alignmentGivenFlag)
                {
                    addLabelNode.Size = size;
                    addLabelNode.Alignment = alignment;
                }
                else if (sizeGivenFlag)
                {
                    throw new PropertyNotSpecifiedException(addLabelToken, "Alignment");
                }
                else if (alignmentGivenFlag)
                {
                    throw new PropertyNotSpecifiedException(addLabelToken, "Size");
                }

                return addLabelNode;
            }
            // bar and box have not specified
            else
            {
                // With no resolvable target the message depends on position: without "position="
                // it asks for a bar, with it for a box.
                if (positionNotGivenFlag)
                {
                    throw new PropertyNotSpecifiedException(addLabelToken, "Bar");
                }

                throw new PropertyNotSpecifiedException(addLabelToken, "Box");
            }
        }

        //
        // cut-stmt -> "cut" box into FirstParts [ title ]
        //           | "cut" box into ( "(" ratio { ":" ratio } ")" ) [ "stroke-style=" value ]
        //           | "cut" box into ( ratio { ":" ratio } ) [ "stroke-style=" value ]
        //           | "cut" box from ("left" | "right") "size=" value [ stroke-style ]
        //
        private CutBoxNode CutBox()
        {
            // Consumes "cut" and the target token. A name is looked up as a box alias, then as a
            // bar alias, so a whole aliased bar can be cut; an unknown name raises
            // UndefinedBoxAliasException.
            Token cut = m_lexer.NextToken();
            m_lexer.Consume(); // consume "cut"

            Token token = m_lexer.NextToken();
            m_lexer.Consume();

            switch (token.Type)
            {
                case TokenType.Box:
                    return CutBox(cut, GetBoxIndexNode(token));
                case TokenType.Symbol:
                    string name = token.Text.ToLower();
                    if (m_boxAliases.ContainsKey(name))
                    {
                        return CutBox(cut, GetBoxRefNode(token, name));
                    }
                    else if (m_barAliases.ContainsKey(name))
                    {
                        return CutBox(cut, GetBarRefNode(token, name));
                    }
                    else
                    {
                        throw new UndefinedBoxAliasException(token);
                    }
                default:
                    throw new MissingTokenException(token, "box");
            }
        }

        /// <summary>
        /// Only the keyword after the target is inspected here. Tokens that belong further into a
        /// statement give hints: "size", "left" or "right" means "from" was left out, and a number
        /// means "into" was left out.
        /// </summary>
        private CutBoxNode CutBox(Token cut, BaseNode box)
        {
            Token token = m_lexer.NextToken();
            switch (token.Type)
            {
                case TokenType.Into:
                    m_lexer.Consume();
                    return CutBoxInto(cut, box);
                case TokenType.Size:
                case TokenType.Left:
                case TokenType.Right:
                    throw new MissingTokenException(token, "from");
                case TokenType.From:
                    m_lexer.Consume();
                    return CutBoxFromSide(cut, box);
                case TokenType.Integer:
                    throw new MissingTokenException(token, "into");
                default:
                    throw new MissingTokenException(token, "into or from");
            }
        }

        /// <summary>
        /// The node is built first and then filled in by CutBoxByRatio with a count or ratios and
        /// the stroke style.
        /// </summary>
        private CutBoxNode CutBoxInto(Token cut, BaseNode box)
        {
            CutBoxByRatioNode cutBoxNode = new CutBoxByRatioNode(cut, box);
            CutBoxByRatio(cutBoxNode);
            return cutBoxNode;
        }

        // "cut" box_id into ( "(" ratio { ":" ratio } ")" ) [ "stroke-style=" value ]
        // "cut" box_id into ( ratio { ":" ratio } ) [ "stroke-style=" value ]
        //
        private void CutBoxByRatio(CutBoxByRatioNode node)
        {
            // count is a number (int) and ratios are numbers (double)
            //
            Token count = null;
            // The first value is required and may be an integer or a float; it is parsed with the
            // invariant culture, so the decimal separator is always '.'.
            Token token = m_lexer.NextToken();
            if (token.Type == TokenType.Integer || token.Type == TokenType.Float)
            {
                count = token;
                m_lexer.Consume();
            }
            else
            {
                throw new MissingTokenException(token, "number");
            }

            // parse ratio
            List<double> ratios = new List<double>();
            BMStrokeStyle? stroke = null;
            double value = double.Parse(token.Text, CultureInfo.InvariantCulture);
            ratios.Add(value);

            // int and ratio list (e.g. 3 "4:3:2:1")
            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                bool numberIsExpected = false;

                // After the first number the outer loop accepts either a colon, which hands the
                // rest of the line to the inner loop of numbers and colons, or "stroke-style=".
                // The inner loop runs to EOL, so once a ratio list starts only numbers and colons
                // may follow; in "into 3 stroke-style=dashed" the stroke style is read here.
                switch (token.Type)
                {
                    case TokenType.Colon:
                        m_lexer.Consume();
                        numberIsExpected = true;

                        while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
                        {
                            switch (token.Type)
                            {
                                case TokenType.Integer:
                                case TokenType.Float:
                                    value = double.Parse(token.Text, CultureInfo.InvariantCulture);
                                    ratios.Add(value);
                                    m_lexer.Consume();
                                    numberIsExpected = false;
                                    break;
                                case TokenType.Colon:
                                    // Two colons in a row are rejected, and so is a trailing colon
                                    // ("3:2:") once EOL ends the loop.
                                    if (numberIsExpected == true)
                                    {
                                        throw new InvalidRatioException(token);
                                    }
                                    m_lexer.Consume();
                                    numberIsExpected = true;
                                    break;
                                default:
                                    throw new InvalidRatioException(token);
                            }
                        }

                        if (numberIsExpected)
                        {
                            throw new InvalidRatioException(token);
                        }
                        break;
                    case TokenType.StrokeStyle:
                        stroke = StrokeStyleProperty();
                        break;
                    default:
                        throw new InvalidRatioException(token);
                }
            }

            // if the number is specified along with the ratios 
            // then the count must equal to the size of the ratio list
            // otherwise, the ratio list, if exists, is used to compute 
            // a range of partitioned boxes.
            //
            if (ratios.Count > 1)
            {
                // A list becomes ratios: "into 3:2:1" stores 3, 2 and 1. A single value becomes a
                // part count, cast to int so any fraction is dropped: "into 4" gives 4 and "into
                // 2.7" gives 2.
                node.SetRatios(ratios);
            }
            else if (ratios.Count == 1)
            {
                node.SetCount((int)ratios[0]);
            }
            else
            {
                throw new MissingTokenException(count, "number");
            }

            // Null when the line gave no "stroke-style=".
            node.StrokeStyle = stroke;
        }

        // "cut" box_id "from" ("left" | "right") "size=" (BoxExpr) [ "stroke-style=" value]
        //
        private CutBoxNode CutBoxFromSide(Token cut, BaseNode box)
        {
            // The side token is consumed before it is checked, so an error reports that token
            // directly. "size=" and "stroke-style=" may then come in any order and a repeat
            // replaces the earlier value; a numeric size also records a known box size on the
            // model through SizeProperty.
            Token token = m_lexer.NextToken();
            m_lexer.Consume();
            BMSide side = BMSide.Left;

            switch (token.Type)
            {
                case TokenType.Left:
                    side = BMSide.Left;
                    break;
                case TokenType.Right:
                    side = BMSide.Right;
                    break;
                default:
                    throw new MissingTokenException(token, "left or right");
            }

            // optional child nodes
            //
            BaseNode size = null;
            BMStrokeStyle? stroke = null;

            // the rest of args of the CUT AT statement
            //
            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                switch (token.Type)
                {
                    case TokenType.Size:
                        size = SizeProperty();
                        break;
                    case TokenType.StrokeStyle:
                        stroke = StrokeStyleProperty();
                        break;
                    default:
                        throw new UnexpectedTokenException(token);
                }
            }

            if (size == null)
            {
                // Reported at the token where the loop stopped, which is EOL.
                throw new PropertyNotSpecifiedException(token, "size");
            }

            CutBoxFromSideNode cutBoxNode =
                new CutBoxFromSideNode(cut, box)
                {
                    SizeNode = size,
                    Side = side,
                    StrokeStyle = stroke,
                };

            return cutBoxNode;
        }

        // box (e.g. "box[2][1, 2]", "alias[2]")
        //
        private BaseNode GetBoxNode()
        {
            // Consumes the reference token itself; the index helpers then consume the bracket
            // part. A name resolves as a box alias, then a bar alias, and an unknown name raises
            // UndefinedBoxAliasException rather than becoming a symbol.
            Token token = m_lexer.NextToken();
            m_lexer.Consume();
            BaseNode node = null;

            switch (token.Type)
            {
                case TokenType.Box:
                    node = GetBoxIndexNode(token);
                    break;
                case TokenType.Symbol:
                    string name = token.Text.ToLower();
                    if (m_boxAliases.ContainsKey(name))
                    {
                        node = GetBoxRefNode(token, name);
                    }
                    else if (m_barAliases.ContainsKey(name))
                    {
                        node = GetBarRefNode(token, name);
                    }
                    else
                    {
                        throw new UndefinedBoxAliasException(token);
                    }
                    break;
                default:
                    throw new MissingTokenException(token, "box");
            }

            return node;
        }

        // bar (e.g. "bar[1][1, 2]", "alias[1]")
        //
        private BaseNode GetBarNode()
        {
            // Unlike GetBoxNode, a name is looked up only among bar aliases, so a box alias in
            // this position raises UndefinedBarAliasException.
            BaseNode node = null;
            Token token = m_lexer.NextToken();
            m_lexer.Consume();

            switch (token.Type)
            {
                case TokenType.Bar:
                    node = GetBarIndexNode(token);
                    break;
                case TokenType.Symbol:
                    string name = token.Text.ToLower();
                    if (m_barAliases.ContainsKey(name))
                    {
                        node = GetBarRefNode(token, name);
                    }
                    else
                    {
                        throw new UndefinedBarAliasException(token);
                    }
                    break;
                default:
                    throw new MissingTokenException(token, "bar");
            }

            return node;
        }

        // shift-stmt -> "shift" box "to" bar
        //
        private ShiftBoxNode ShiftBox()
        {
            // The "shift" token becomes the node's position; the box reference must be followed
            // directly by "to", then by a bar reference.
            Token token = m_lexer.NextToken(); // get the current token
            m_lexer.Consume(); // consume "shift"
            BaseNode box = GetBoxNode();

            Token toToken = m_lexer.NextToken();
            if (toToken.Type != TokenType.To)
            {
                throw new MissingTokenException(toToken, "to");
            }
            m_lexer.Consume(); // consume "to"
            BaseNode bar = GetBarNode();

            ShiftBoxNode shiftNode =
                new ShiftBoxNode(token)
                {
                    BoxNode = box,
                    BarNode = bar
                };

            return shiftNode;
        }

        // update-stmt -> update (BoxRef) ColorAssign | StrokeAssign
        //
        private UpdateBoxNode UpdateBox()
        {
            // skip update
            Token token = m_lexer.NextToken();
            // The node takes the "update" token; the box reference is parsed next, then any mix of
            // "fill-color=" and "stroke-style=", with the last of each kind winning.
            m_lexer.Consume();

            UpdateBoxNode updateBoxNode = new UpdateBoxNode(token);
            updateBoxNode.BoxNode = GetBoxNode();

            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                switch (token.Type)
                {
                    case TokenType.FillColor:
                        updateBoxNode.FillColor = ColorProperty();
                        break;
                    case TokenType.StrokeStyle:
                        updateBoxNode.StrokeStyle = StrokeStyleProperty();
                        break;
                    default:
                        throw new UnexpectedTokenException(token);
                }
            }

            // At least one property is required, so "update box[1]" alone is rejected.
            if (updateBoxNode.FillColor == null && updateBoxNode.StrokeStyle == null)
            {
                throw new PropertyNotSpecifiedException(updateBoxNode.Token, "fill or stroke-style");
            }

            return updateBoxNode;
        }

        // copy-stmt -> copy box to (grid-location | bar-location)
        //
        private CopyBoxNode CopyBox()
        {
            return null;
        }

        private ConstraintNode Constraint()
        {
            // Any colon anywhere on the line selects the ratio form, so a colon never reaches the
            // additive path even though GetMultiplicativeExpression would accept it as an
            // operator.
            if (IsRatioConstraint())
            {
                return RatioConstraint();
            }

            return AdditiveConstraint();
        }

        // constraint -> expression
        //
        private ConstraintNode AdditiveConstraint()
        {
            // The node takes the line's first token. Each side is a full expression from
            // GetExpression, then checked by the detector, which rejects any binary operator other
            // than + and -: in "box[1] * 2 = box[2]" the "*" token is reported.
            AdditiveConstraintNode constraint =
                new AdditiveConstraintNode(m_lexer.NextToken());

            // get the left expression
            //
            constraint.Left = GetExpression();

            // One detector serves both sides; IsValidExpression resets its flag on each call, and
            // UnexpectedToken is read right after a failed check, so it belongs to the side just
            // checked.
            AdditiveConstraintExpressionDetector detector =
                new AdditiveConstraintExpressionDetector();

            if (!detector.IsValidExpression(constraint.Left))
            {
                throw new UnexpectedTokenException(detector.UnexpectedToken);
            }

            Token token = m_lexer.NextToken();
            if (token.Type != TokenType.Equal)
            {
                throw new MissingTokenException(token, "=");
            }

            m_lexer.Consume();

            // get the right expression
            //
            constraint.Right = GetExpression();

            if (!detector.IsValidExpression(constraint.Right))
            {
                throw new UnexpectedTokenException(detector.UnexpectedToken);
            }

            // Text after the right expression is rejected.
            if (m_lexer.NextToken().Type != TokenType.EOL)
            {
                throw new UnexpectedTokenException(m_lexer.NextToken());
            }

            return constraint;
        }

        // constraint    -> ratioExpr { ":" ratioExpr } "=" numExpr { ":" numExpr }
        // ratioExpr     -> boxExpr ":" numExpr
        // numExpr       -> addExpression | number
        // boxExpr       -> boxRef | boxArray
        //
        private ConstraintNode RatioConstraint()
        {
            // The whole line is read as one token stream. Boxes, by index or alias, and colons may
            // appear on either side; numbers only after "=". Colons are counted per side and the
            // counts must match: "box[1]:box[2] = 3:4" adds two boxes and the ratios 3 and 4 with
            // one colon on each side, while "box[1]:box[2]:box[3] = 1:2" has 2 against 1 and
            // throws InvalidRatioConstraintException.
            RatioConstraintNode constraint =
                new RatioConstraintNode(m_lexer.NextToken());

            bool rightHand = false;
            int leftRatio = 0;
            int rightRatio = 0;
            bool colonExpected = false;
            // boxOrNumber admits the first operand at the start and right after "=", colonExpected
            // admits one right after a colon; an operand clears both, so two operands in a row
            // without a colon raise MissingTokenException for ":".
            bool boxOrNumber = true;
            Token token = null;

            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                switch (token.Type)
                {
                    case TokenType.Box:
                        if (boxOrNumber == true || colonExpected == true)
                        {
                            m_lexer.Consume();

                            constraint.AddBox(GetBoxIndexNode(token));

                            boxOrNumber = false;
                            colonExpected = false;
                            break;
                        }
                        else
                        {
                            throw new MissingTokenException(token, ":");
                        }
                    case TokenType.Colon:
                        m_lexer.Consume();
                        if (rightHand)
                        {
                            ++rightRatio;
                        }
                        else
                        {
                            ++leftRatio;
                        }
                        colonExpected = true;
                        break;
                    case TokenType.Equal:
                        m_lexer.Consume();
                        rightHand = true;
                        colonExpected = false;
                        boxOrNumber = true;
                        break;
                    case TokenType.Integer:
                    case TokenType.Float:
                        if (!rightHand)
                        {
                            throw new MissingTokenException(token, "=");
                        }
                        if (boxOrNumber == true || colonExpected == true)
                        {
                            constraint.AddRatio(double.Parse(token.Text, CultureInfo.InvariantCulture));
                            m_lexer.Consume();

                            boxOrNumber = false;
                            colonExpected = false;
                            break;
                        }
                        else
                        {
                            throw new MissingTokenException(token, ":");
                        }
                    // A name resolves as a box alias, then a bar alias; any other name raises
                    // UndefinedBoxAliasException.
                    case TokenType.Symbol:
                        if (boxOrNumber == true || colonExpected == true)
                        {
                            m_lexer.Consume();

                            string name = token.Text.ToLower();
                            if (m_boxAliases.ContainsKey(name))
                            {
                                constraint.AddBox(GetBoxRefNode(token, name));
                            }
                            else if (m_barAliases.ContainsKey(name))
                            {
                                constraint.AddBox(GetBarRefNode(token, name));
                            }
                            else
                            {
                                throw new UndefinedBoxAliasException(token);
                            }

                            boxOrNumber = false;
                            colonExpected = false;
                            break;
                        }
                        else
                        {
                            throw new MissingTokenException(token, ":");
                        }
                    default:
                        throw new UnexpectedTokenException(token);
                }
            }

            // left and right hand side has to have the same number of :
            //
            if (leftRatio != rightRatio)
            {
                throw new InvalidRatioConstraintException(constraint.Token);
            }

            return constraint;
        }

        // returns true if the constraint has a box ratio set,
        // e.g. "box[1]:2 = 3:4"
        //
        private bool IsRatioConstraint()
        {
            // Peeks with LookAhead only, so the parser chosen afterwards still starts at the
            // line's first token. Scanning stops at EOL: "box[1]:box[2] = 1:3" gives true, "box[1]
            // = box[2]" gives false.
            int i = 0;
            while (true)
            {
                TokenType type = m_lexer.LookAhead(i);

                if (type == TokenType.Colon)
                {
                    return true;
                }
                if (type == TokenType.EOL)
                {
                    break;
                }
                ++i;
            }

            return false;
        }

        // property      -> title | fill | stroke-style |
        // title         -> 'title' '=' "()"
        // fill          -> 'fill-color' '=' "()"
        //
        private BMColor ColorProperty()
        {
            // skip fill-color and =
            //
            if (m_lexer.LookAhead(1) == TokenType.Equal)
            {
                // The value must be the third token, after "fill-color" and "=". A name or string
                // passes its token text to BMColor; a Color token is turned into an RGB int. All
                // three tokens are consumed before the value is used, and int.Parse throws
                // FormatException on a non-hex digit, which Parse records.
                switch (m_lexer.LookAhead(2))
                {
                    case TokenType.String:
                    case TokenType.Symbol:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token nameToken = m_lexer.NextToken();
                        m_lexer.Consume();
                        return new BMColor(nameToken.Text);
                    case TokenType.Color:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token colorToken = m_lexer.NextToken();
                        m_lexer.Consume();

                        // Text of a Color token starts with a leading marker character, dropped
                        // here. Six hex digits parse to an int (e.g. "ff0000" gives 16711680);
                        // three digits stand for six with each doubled ("f00" is "ff0000"); other
                        // lengths fall to the error below.
                        string rgbColor = colorToken.Text.Substring(1);
                        int rgb = 0;

                        if (rgbColor.Length == 3)
                        {
                            rgbColor = new string(new[] { rgbColor[0], rgbColor[0], rgbColor[1], rgbColor[1],
                                rgbColor[2], rgbColor[2] });
                        }

                        if (rgbColor.Length == 6)
                        {
                            rgb = int.Parse(rgbColor, System.Globalization.NumberStyles.HexNumber);
                        }
                        else
                        {
                            // With a wrong digit count the three tokens are already consumed, so
                            // the error below points at the token after the value rather than at
                            // "fill-color".
                            break;
                        }

                        return new BMColor(rgb);
                    default:
                        break;
                }
            }

            // For any other shape nothing has been consumed, so the error names the "fill-color"
            // token.
            throw new InvalidPropertyException(m_lexer.NextToken(), "color");
        }


        // stroke-style -> "stroke-style" '=' "()"
        //
        private BMStrokeStyle StrokeStyleProperty()
        {
            // skip stroke_style and =
            //
            if (m_lexer.LookAhead(1) == TokenType.Equal)
            {
                // The value is matched case-insensitively, so "Dashed" and "DASHED" both give
                // Dashed.
                TokenType type = m_lexer.LookAhead(2);
                if (type == TokenType.String || type == TokenType.Symbol)
                {
                    m_lexer.Consume();
                    m_lexer.Consume();
                    Token valueToken = m_lexer.NextToken();
                    m_lexer.Consume();

                    switch (valueToken.Text.ToLower())
                    {
                        case "solid": return BMStrokeStyle.Solid;
                        case "dotted": return BMStrokeStyle.Dotted;
                        case "dashed": return BMStrokeStyle.Dashed;
                        default: break;
                    }

                    // An unknown style reports the value token's own line and column;
                    // "stroke-style", "=" and the value are already consumed at this point.
                    throw new UnknownTokenException(
                        valueToken.Line, valueToken.Column, valueToken.Text);
                }
            }

            throw new InvalidPropertyException(m_lexer.NextToken(), "stroke style");
        }

        // size-of-box  -> "size" '=' (number | "()" | alias | box_id)
        //
        private BaseNode SizeProperty()
        {
            // skip "size" and "="
            //
            if (m_lexer.LookAhead(1) == TokenType.Equal)
            {
                // Each accepted kind, a number, unit, string, name or box reference, consumes
                // "size", "=" and the value. A Comment token after "=" breaks out to the error
                // below.
                switch (m_lexer.LookAhead(2))
                {
                    case TokenType.Comment:
                        break;
                    case TokenType.Float:
                    case TokenType.Integer:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token numberToken = m_lexer.NextToken();
                        m_lexer.Consume();
                        NumberNode numberNode = new NumberNode(numberToken);

                        double n = double.Parse(numberToken.Text, CultureInfo.InvariantCulture);
                        // Side effect on the current model: every numeric size, as in "size=5", is
                        // reported through SetKnownBoxSize before the node is returned.
                        m_modelNode.SetKnownBoxSize(n);

                        return numberNode;
                    case TokenType.Unit: // unit
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token unitToken = m_lexer.NextToken();
                        m_lexer.Consume();
                        return new UnitNode(unitToken);
                    case TokenType.String: // string
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token defToken = m_lexer.NextToken();
                        m_lexer.Consume();
                        return new StringNode(defToken);
                    case TokenType.Symbol: // symbol
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token symbolToken = m_lexer.NextToken();
                        m_lexer.Consume();
                        // A name that is not an alias is still accepted as a SymbolNode, unlike
                        // GetBoxNode, which rejects unknown names.
                        string name = symbolToken.Text.ToLower();
                        if (m_boxAliases.ContainsKey(name))
                        {
                            return GetBoxRefNode(symbolToken, name); // box's alias
                        }
                        else if (m_barAliases.ContainsKey(name))
                        {
                            return GetBarRefNode(symbolToken, name); // bar's alias
                        }
                        return new SymbolNode(symbolToken);
                    case TokenType.Box:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token boxToken = m_lexer.NextToken();
                        m_lexer.Consume();
                        // The value token is the "box" keyword, so GetBoxIndexNode next reads its
                        // bracket part, as in "size=box[1,2]".
                        return GetBoxIndexNode(boxToken);
                }
            }

            throw new InvalidPropertyException(m_lexer.NextToken(), "box size");
        }

        // title -> "title=" <text> (no space, no quote and no number)
        //
        private string TitleProperty()
        {
            // Accepts a string, "?", a name or a number after "=" and returns the token text
            // unchanged, so "title=5" yields the text "5". A Comment token there falls to the
            // error.
            if (m_lexer.LookAhead(1) == TokenType.Equal)
            {
                switch (m_lexer.LookAhead(2))
                {
                    case TokenType.Comment:
                        break;
                    case TokenType.String:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token token = m_lexer.NextToken();
                        m_lexer.Consume();

                        return token.Text;
                    case TokenType.Question:
                    case TokenType.Symbol:
                    case TokenType.Integer:
                    case TokenType.Float:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        Token titleToken = m_lexer.NextToken();
                        m_lexer.Consume();
                        return titleToken.Text;
                }
            }

            throw new InvalidPropertyException(m_lexer.NextToken(), "title");
        }

        //
        // position -> "position=" Position 
        // Position -> "above" | "below"
        //
        private BMLabelPosition LabelPositionProperty()
        {
            // skip "position" and "="
            //
            if (m_lexer.LookAhead(1) == TokenType.Equal)
            {
                // The three Consume calls cover "position", "=" and the value.
                switch (m_lexer.LookAhead(2))
                {
                    case TokenType.Above:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        m_lexer.Consume();
                        return BMLabelPosition.Above;
                    case TokenType.Below:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        m_lexer.Consume();
                        return BMLabelPosition.Below;
                }
            }

            throw new InvalidPropertyException(m_lexer.NextToken(), "label position");
        }

        //
        // value -> Position
        // Position -> "above" | "below"
        //
        private BMLabelPosition GetLabelPosition(Token token)
        {
            // Works on raw token text: double quotes are removed and case is ignored, so a token
            // reading "Above" in quotes gives Above; any other text throws with the given token.
            switch (token.Text.Replace("\"", "").ToLower())
            {
                case "above": return BMLabelPosition.Above;
                case "below": return BMLabelPosition.Below;
            }

            throw new InvalidPropertyException(token, "label position");
        }

        //
        // size  -> "size" = value
        //
        private double LabelSizeProperty()
        {
            // skip size = 
            //
            if (m_lexer.LookAhead(1) == TokenType.Equal)
            {
                // Only a number is accepted: "size=1.5" returns 1.5, parsed with the invariant
                // culture.
                TokenType type = m_lexer.LookAhead(2);

                if (type == TokenType.Float ||
                    type == TokenType.Integer)
                {
                    m_lexer.Consume();
                    m_lexer.Consume();
                    Token valueToken = m_lexer.NextToken();
                    m_lexer.Consume();

                    return double.Parse(valueToken.Text, CultureInfo.InvariantCulture);
                }
            }

            throw new InvalidPropertyException(m_lexer.NextToken(), "label size");
        }

        //
        // alignment -> "alignment" = value
        // value -> Alignment
        // Alignment -> "left" | "right"
        //
        private BMLabelAlignment LabelAlignmentProperty()
        {
            // skip alignment = 
            //
            if (m_lexer.LookAhead(1) == TokenType.Equal)
            {
                // Only the left and right keyword tokens are accepted; the three Consume calls
                // cover "alignment", "=" and the value.
                switch (m_lexer.LookAhead(2))
                {
                    case TokenType.Left:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        m_lexer.Consume();
                        return BMLabelAlignment.Left;
                    case TokenType.Right:
                        m_lexer.Consume();
                        m_lexer.Consume();
                        m_lexer.Consume();
                        return BMLabelAlignment.Right;
                }
            }

            throw new InvalidPropertyException(m_lexer.NextToken(), "label alignment");
        }

        // expr -> mexpr { (Plus | Minus) mexpr }
        //
        private ExpressionNode GetExpression()
        {
            // Builds left-associative trees: "a - b + c" becomes (a - b) + c, since each new
            // operator takes the tree built so far as its left side. *, / and : bind tighter
            // because each operand comes from GetMultiplicativeExpression.
            ExpressionNode node = GetMultiplicativeExpression();

            TokenType type;
            while ((type = m_lexer.LookAhead(0)) != TokenType.EOL)
            {
                if (type != TokenType.Plus && type != TokenType.Minus)
                {
                    break;
                }

                Token token = m_lexer.NextToken();
                m_lexer.Consume();

                node = new BinaryExpressionNode(token)
                {
                    Left = node,
                    Right = GetMultiplicativeExpression()
                };
            }

            return node;
        }

        // mexpr -> pexpr { (Multiply | Divide | Colon) pexpr }
        //
        private ExpressionNode GetMultiplicativeExpression()
        {
            ExpressionNode node = GetPrimaryExpression();

            Token token;
            // The same left-associative loop one level down, with *, / and : as operators: "a * b
            // / c" becomes (a * b) / c. The loop ends at the first token that is none of these and
            // leaves it unconsumed.
            while ((token = m_lexer.NextToken()).Type != TokenType.EOL)
            {
                if (token.Type != TokenType.Multiply &&
                    token.Type != TokenType.Divide &&
                    token.Type != TokenType.Colon)
                {
                    break;
                }

                token = m_lexer.NextToken();
                m_lexer.Consume();

                node = new BinaryExpressionNode(token)
                {
                    Left = node,
                    Right = GetPrimaryExpression()
                };
            }

            return node;
        }

        // (expr) | box[index] | box[start_index,end_index] | number unit | unit | non-reserved_word
        //
        private ExpressionNode GetPrimaryExpression()
        {
            // Parentheses add no node: the inner expression is returned as is, so grouping shows
            // only in the tree's shape. Any token without a case, including EOL as in "box[1] =",
            // raises UnexpectedTokenException.
            Token token = m_lexer.NextToken();

            switch (token.Type)
            {
                case TokenType.LeftParen:
                    m_lexer.Consume(); // skip (
                    ExpressionNode expressionNode = GetExpression();
                    if (m_lexer.NextToken().Type != TokenType.RightParen)
                    {
                        // The error names the opening "(" token, not the token found where ")" was
                        // expected.
                        throw new MissingTokenException(token, ")");
                    }
                    m_lexer.Consume(); // skip )
                    return expressionNode;

                case TokenType.Box: // box reference
                    {
                        m_lexer.Consume(); // skip box
                        return GetBoxIndexNode(token);
                    }
                case TokenType.Float:
                case TokenType.Integer: // number
                    m_lexer.Consume();
                    return new NumberNode(token);
                case TokenType.Unit: // unit
                    m_lexer.Consume();
                    return new UnitNode(token);
                case TokenType.Symbol: // symbol
                    m_lexer.Consume();
                    // A name resolves as a box alias, then a bar alias, and otherwise becomes a
                    // plain SymbolNode, so unknown names are accepted inside expressions.
                    string name = token.Text.ToLower();
                    if (m_boxAliases.ContainsKey(name))
                    {
                        return GetBoxRefNode(token, name); // box's alias
                    }
                    if (m_barAliases.ContainsKey(name))
                    {
                        return GetBarRefNode(token, name); // bar's alias
                    }
                    return new SymbolNode(token);
            }

            throw new UnexpectedTokenException(token);
        }

        //
        // bar_index   -> bar'[' integer ']' |
        //                bar'[' integer "to" integer ']'
        //
        private BarNode GetBarIndexNode(Token token0)
        {
            // check the first '['
            //
            Token token = m_lexer.NextToken();

            // token0 is the "bar" token the caller already consumed, and it becomes the node's
            // position. Two forms are accepted: "bar[3]" sets the index range 3 to 3, and "bar[1
            // to 4]" sets 1 to 4. LookAhead checks the whole bracket before anything past "[" is
            // consumed; any other shape raises InvalidBarSpecifierException at the bar keyword.
            if (token.Type != TokenType.LeftBracket)
            {
                throw new InvalidBarSpecifierException(token0);
            }
            else
            {
                m_lexer.Consume();
            }

            // the first argument
            //
            token = m_lexer.NextToken();
            if (token.Type == TokenType.Integer)
            {
                // "bar'[' integer ']'" version
                //
                if (m_lexer.LookAhead(1) == TokenType.RightBracket)
                {
                    BarNode node = new BarNode(token0);
                    // int.Parse with the current culture; a number too large for int throws
                    // OverflowException, which Parse records.
                    int index = int.Parse(token.Text);
                    m_lexer.Consume();
                    m_lexer.Consume();
                    node.SetIndex(index, index);

                    return node;
                }
                // "bar'[' integer "to" integer ']'" version
                //
                else if (m_lexer.LookAhead(1) == TokenType.To &&
                         m_lexer.LookAhead(2) == TokenType.Integer &&
                         m_lexer.LookAhead(3) == TokenType.RightBracket)
                {
                    BarNode node = new BarNode(token0);
                    int index0 = int.Parse(token.Text);
                    m_lexer.Consume();
                    m_lexer.Consume();
                    // After the first integer and "to" are consumed, the current token is the end
                    // index.
                    int index1 = int.Parse(m_lexer.NextToken().Text);
                    m_lexer.Consume();
                    m_lexer.Consume();
                    node.SetIndex(index0, index1);

                    return node;
                }
            }

            throw new InvalidBarSpecifierException(token0);
        }

        //
        // box_index -> box'[' integer ']' | alias'[' integer ']' |
        //              box'[' integer "," integer ']' | alias'[' integer "," integer ']'
        //
        private BoxNode GetBoxIndexNode(Token token0)
        {
            // check the first '['
            //
            Token token = m_lexer.NextToken();

            // Three forms: "box[2]" sets only BarIndex to 2, "box[2,3]" sets BarIndex 2 and the
            // range 3 to 3, and "box[2,3 to 5]" sets BarIndex 2 and the range 3 to 5. A missing
            // "[" reports the token found in its place; other malformed shapes report token0, the
            // box keyword.
            if (token.Type != TokenType.LeftBracket)
            {
                throw new InvalidBoxSpecifierException(token);
            }
            else
            {
                m_lexer.Consume();
            }

            // the first argument
            //
            token = m_lexer.NextToken();
            if (token.Type == TokenType.Integer)
            {
                // "box'[' integer ']'" version
                //
                if (m_lexer.LookAhead(1) == TokenType.RightBracket)
                {
                    BoxNode node = new BoxNode(token0);
                    node.BarIndex = int.Parse(token.Text);
                    m_lexer.Consume();
                    m_lexer.Consume();

                    return node;
                }
                // "box'[' integer "," (integer | "(integer“to"integer ")") ']'" version
                //
                else if (m_lexer.LookAhead(1) == TokenType.Comma &&
                    m_lexer.LookAhead(2) == TokenType.Integer)
                {
                    // "box'[' integer "," integer ']'" version
                    //
                    if (m_lexer.LookAhead(3) == TokenType.RightBracket)
                    {
                        BoxNode node = new BoxNode(token0);
                        node.BarIndex = int.Parse(token.Text);
                        m_lexer.Consume();
                        m_lexer.Consume();
                        token = m_lexer.NextToken();
                        int index = int.Parse(token.Text);
                        node.SetIndex(index, index);
                        m_lexer.Consume();
                        m_lexer.Consume();
                        return node;
                    }
                    // "box'[' integer "," integer "to" integer ']'" version
                    //
                    else if (m_lexer.LookAhead(3) == TokenType.To &&
                       m_lexer.LookAhead(4) == TokenType.Integer &&
                        m_lexer.LookAhead(5) == TokenType.RightBracket)
                    {
                        BoxNode node = new BoxNode(token0);
                        node.BarIndex = int.Parse(token.Text);
                        m_lexer.Consume();
                        m_lexer.Consume();
                        token = m_lexer.NextToken();
                        int index0 = int.Parse(token.Text);
                        m_lexer.Consume();
                        m_lexer.Consume();
                        token = m_lexer.NextToken();
                        int index1 = int.Parse(token.Text);
                        node.SetIndex(index0, index1);
                        m_lexer.Consume();
                        m_lexer.Consume();
                        return node;
                    }
                }
            }

            throw new InvalidBoxSpecifierException(token0);
        }

        /// <summary>
        /// Box alias first, then bar alias; unlike GetPrimaryExpression, an unknown name throws
        /// InvalidBoxSpecifierException instead of becoming a symbol.
        /// </summary>
        private ExpressionNode GetRefNode(Token token0)
        {
            string name = token0.Text.ToLower();
            if (m_boxAliases.ContainsKey(name))
            {
                return GetBoxRefNode(token0, name);
            }
            else if (m_barAliases.ContainsKey(name))
            {
                return GetBarRefNode(token0, name);
            }
            else
            {
                throw new InvalidBoxSpecifierException(token0);
            }
        }

        /// <summary>
        /// Callers check that the alias exists first; the dictionary indexer throws
        /// KeyNotFoundException for a missing key. The node links to the AddBoxNode registered for
        /// the alias when this line is parsed.
        /// </summary>
        private ExpressionNode GetBoxRefNode(Token token0, string boxName)
        {
            BoxRefNode refNode = new BoxRefNode(token0);
            refNode.AddBoxNode = m_boxAliases[boxName];

            return refNode;
        }

        private ExpressionNode GetBarRefNode(Token token0, string barName)
        {
            // Peeks at the next token without consuming it: no "[" gives a BarRefNode for the
            // whole bar, while "[" starts a BarRefIndexNode. "b[2]" sets first and last box index
            // to 2, and "b[2 to 4]" sets 2 and 4.
            Token token = m_lexer.NextToken();

            // BarRefNode
            if (token.Type != TokenType.LeftBracket)
            {
                BarRefNode refNode = new BarRefNode(token0);
                refNode.AddBarNode = m_barAliases[barName];
                return refNode;
            }
            // BarRefIndexNode
            else
            {
                BarRefIndexNode refNode = new BarRefIndexNode(token0);

                // [n] or [n to m] version
                refNode.AddBarNode = m_barAliases[barName];
                m_lexer.Consume();
                token = m_lexer.NextToken();

                if (token.Type == TokenType.Integer)
                {
                    m_lexer.Consume();

                    int index0 = int.Parse(token.Text);

                    token = m_lexer.NextToken();
                    // "[" integer "]" version
                    if (token.Type == TokenType.RightBracket)
                    {
                        m_lexer.Consume();

                        refNode.FirstBoxIndex = refNode.LastBoxIndex = index0;
                    }
                    // "[" integer "to" integer "]" version
                    else if (token.Type == TokenType.To &&
                        m_lexer.LookAhead(1) == TokenType.Integer &&
                        m_lexer.LookAhead(2) == TokenType.RightBracket)
                    {
                        refNode.FirstBoxIndex = index0;

                        m_lexer.Consume();

                        token = m_lexer.NextToken();
                        refNode.LastBoxIndex = int.Parse(token.Text);

                        m_lexer.Consume();
                        m_lexer.Consume();
                    }
                    return refNode;
                }

                // "[" after a bar alias must be followed by an integer.
                throw new InvalidBoxSpecifierException(token0);
            }
        }
    }
}
