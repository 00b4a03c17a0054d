/*
 * Builds a bar model: bars made of nested boxes whose sizes are either constants or named
 * unknowns, plus side labels and size constraints. Cutting a leaf box splits it into child boxes.
 * Any unknown piece comes from the model's registry of unknown sizes, and a random guess is
 * redrawn when the leftover would be negative, so every drawn part stays positive. To solve,
 * GetEquations resets and reassigns solver variables, one per symbol through the
 * BMIVariableProvider lookup. Each box with children then states that its children sum to itself,
 * and each constraint adds its own equations. A size change climbs through parent boxes, and the
 * model's handler recomputes the extent (1.1 times the longest bar).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BarModel.LinearEquation;
using BarModel.GraphicModel;

namespace BarModel
{
	/// <summary>
	/// Record of the last ShiftBox call: the moved source boxes, their copies on the target bar,
	/// and the target bar both as cloned before the copies were added and as it is afterwards.
	/// </summary>
	public class BMShiftBox
	{
		public List<BMBox> SourceBoxes;
		public List<BMBox> TargetBoxes;
		public BMBar SourceBar;
		public BMBar OriginalTargetBar;
		public BMBar NewTargetBar;
	}

	public class BMModel : BMElement, BMIVariableProvider
	{
		/// <summary>
		/// Starting value for MaxBoxSize and the extent, and the extent Clear restores.
		/// </summary>
		private const double INITIAL_DOMAIN_RANGE = 100;
		/// <summary>
		/// MIN_UNKNOWN_SIZE and MAX_UNKNOWN_SIZE are fractions of MaxBoxSize used to guess
		/// temporary unknowns; with the default 100 the guess is Random.Next(20, 50), an integer
		/// from 20 to 49.
		/// </summary>
		private const double MIN_UNKNOWN_SIZE = 0.2;
		private const double MAX_UNKNOWN_SIZE = 0.5;
		/// <summary>
		/// Next solver variable ID; only ResetVariables sets it back to 0.
		/// </summary>
		private int m_varId;
		private List<BMBar> m_bars = new List<BMBar>();
		private List<BMSideLabel> m_sideLabels = new List<BMSideLabel>();
		private List<BMSizeConstraint> m_constraints = new List<BMSizeConstraint>();
		/// <summary>
		/// Symbol to solver variable; ResetVariables nulls the values but keeps the keys, and
		/// GetVariable refills a null entry on next use.
		/// </summary>
		private Dictionary<string, Variable> m_variables = new Dictionary<string, Variable>();
		/// <summary>
		/// One unscaled BMUnknownBoxSize per symbol, including generated "__n__" names for
		/// anonymous pieces.
		/// </summary>
		private Dictionary<string, BMUnknownBoxSize> m_unknownSizes = new Dictionary<string, BMUnknownBoxSize>();
		/// <summary>
		/// Every variable created since the last reset, in creation order, read back through
		/// VariableCount and GetVariable(int).
		/// </summary>
		private List<Variable> m_vars = new List<Variable>();
		private StringBuilder m_textModel = new StringBuilder();
		private double m_extent = INITIAL_DOMAIN_RANGE;
		private Random m_random = new Random();

		public BMModel()
			: base(null)
		{
			this.MaxBoxSize = INITIAL_DOMAIN_RANGE;
			m_extent = INITIAL_DOMAIN_RANGE;
		}

		public double Extent { get { return m_extent; } }

		public List<BMBar> Bars { get { return m_bars; } }
		public List<BMSideLabel> SideLabels { get { return m_sideLabels; } }
		public List<BMSizeConstraint> Constaints { get { return m_constraints; } }

		public BMShiftBox ShiftedBox { get; set; }

		public double MaxBoxSize { get; set;}

		public void Clear()
		{
			m_bars.Clear();
			m_sideLabels.Clear();
			m_constraints.Clear();
			m_variables.Clear();
			m_vars.Clear();
			m_unknownSizes.Clear();

			// With no bars left, CalculateExtent would give 0, so the extent goes back to the
			// starting range instead.
			m_extent = INITIAL_DOMAIN_RANGE;
		}

		public BMBar AddBar()
		{
			BMBar bar = new BMBar(this);
			m_bars.Add(bar);
			return bar;
		}

		public BMBox AddBox(BMBar bar, BMBoxSize size)
		{
			BMBox box = bar.AddBox(size);
			// The bar may now be the longest, so the extent is refreshed right away.
			CalculateExtent();
			return box;
		}

		/// <summary>
		/// Returns the registered size for symbol when ratio is 1, otherwise a scaled copy. A null
		/// or empty symbol gets a generated name from the registry count, e.g. "__2__" when two
		/// sizes are already registered. A new symbol gets a random guess when tempSize is true,
		/// else 0 for the caller to set.
		/// </summary>
		public BMUnknownBoxSize GetUnknownSize(string symbol, double ratio, bool tempSize)
		{
			if (String.IsNullOrEmpty(symbol))
			{
				symbol = string.Format("__{0}__", m_unknownSizes.Count);
			}

			if (m_unknownSizes.ContainsKey(symbol))
			{
				BMUnknownBoxSize size = m_unknownSizes[symbol];
				// Ratios are doubles, so equality with 1 uses a small tolerance.
				if (Math.Abs(ratio - 1) < 0.000001)
				{
					return size;
				}

				// The copy takes the ratio as its coefficient and is not stored, so later lookups of
				// the symbol still return the unscaled original.
				return new BMUnknownBoxSize(symbol) { Size = size.Size * ratio, Coefficient = ratio };
			}

			BMUnknownBoxSize newSize = new BMUnknownBoxSize(symbol);
			double minSize = this.MaxBoxSize * MIN_UNKNOWN_SIZE;
			double maxSize = this.MaxBoxSize * MAX_UNKNOWN_SIZE;
			// Random.Next excludes its upper bound and the bounds are truncated to int, so with
			// MaxBoxSize 100 the guess is 20 to 49.
			newSize.Size = tempSize ? m_random.Next((int)minSize, (int)maxSize) : 0;
			m_unknownSizes[symbol] = newSize;
			// A first use such as 3x registers x and returns its scaled copy too.
			return Math.Abs(ratio - 1) < 0.000001 ? newSize : newSize.Scale(ratio);
		}

		/// <summary>
		/// Redraws a guess as a whole number in [min, max) after truncating both bounds, e.g. min
		/// 37.5 and max 62.5 give Next(37, 62), so 37 to 61.
		/// </summary>
		public void AdjustUnknownSize(BMUnknownBoxSize size, double min, double max)
		{
			size.Size = m_random.Next((int)min, (int)max);
		}

		public void AddSideLabel(BMSideLabel label)
		{
			m_sideLabels.Add(label);
		}

		public void CutBox(BMBar bar, BMBox box, BMSide from, BMBoxSize size)
		{
			bar.CutBox(box, from, size);
		}

		public void CutBox(BMBar bar, BMBox box, List<double> ratios)
		{
			bar.CutBox(box, ratios);
		}

		/// <summary>
		/// Copies each box's size and colours onto the end of bar and marks the originals dashed.
		/// The target is cloned before any copy is added, so OriginalTargetBar keeps its prior
		/// state. boxes must be non-empty, since boxes[0] supplies the source bar.
		/// </summary>
		public void ShiftBox(List<BMBox> boxes, BMBar bar)
		{
			this.ShiftedBox = new BMShiftBox();
			this.ShiftedBox.SourceBar = boxes[0].Bar;
			this.ShiftedBox.OriginalTargetBar = bar.Clone();
			this.ShiftedBox.NewTargetBar = bar;
			this.ShiftedBox.SourceBoxes = boxes;
			this.ShiftedBox.TargetBoxes = new List<BMBox>();

			BMBox box;
			// Only Constant and Unknown sizes get copies, but every source box is dashed.
			foreach (BMBox b in boxes)
			{
				switch (b.SizeType)
				{
					case BMSizeType.Constant:
						box = bar.AddBox(b.BoxSize, b.FillColor, b.StrokeColor, b.StrokeStyle);
						this.ShiftedBox.TargetBoxes.Add(box);
						break;

					case BMSizeType.Unknown:
						box = bar.AddBox(b.BoxSize, b.FillColor, b.StrokeColor, b.StrokeStyle);
						this.ShiftedBox.TargetBoxes.Add(box);
						break;
				}
				b.StrokeStyle = BMStrokeStyle.Dashed;
			}
		}

		public void AddConstraint(BMSizeConstraint constraint)
		{
			m_constraints.Add(constraint);
		}

		/// <summary>
		/// Builds and solves the equations; the extent is refreshed only on success, and a failed
		/// solve leaves it as it was.
		/// </summary>
		public bool CalculateSize()
		{
			EquationGroup group = GetEquations();
			if (group.Solve())
			{
				CalculateExtent();
				return true;
			}

			return false;
		}

		public string TextModel { get { return m_textModel.ToString(); } }

		#region implements BMElement

		/// <summary>
		/// Reached when a top-level box reports a change; a bar may have grown, so the extent is
		/// rebuilt.
		/// </summary>
		public override void OnSizeChanged(BMBox box, double newSize)
		{
			CalculateExtent();
		}

		#endregion

		/// <summary>
		/// Resetting first restarts IDs at 0 so that each variable's ID equals its index in m_vars.
		/// </summary>
		private void AssignVariables()
		{
			//
			// Reset
			//
			ResetVariables();

			foreach (BMBar bar in m_bars)
			{
				bar.AssignVariables(this);
			}
		}

		public void ResetVariables()
		{
			m_varId = 0;
			m_vars.Clear();
			// The keys are copied with ToList because assigning dictionary values while
			// enumerating Keys would throw.
			foreach (string name in m_variables.Keys.ToList())
			{
				m_variables[name] = null;
			}

			foreach (BMBar bar in m_bars)
			{
				bar.ResetVariables();
			}
		}

		/// <summary>
		/// Variables are assigned for every bar before any equation is built. Bar equations come
		/// first, then one pass over the constraints, all collected into one group bound to this
		/// model as its variable provider.
		/// </summary>
		public EquationGroup GetEquations()
		{
			AssignVariables();

			EquationGroup group = new EquationGroup(this);

			foreach (BMBar bar in m_bars)
			{
				bar.GenerateEquation(group);
			}

			foreach (BMSizeConstraint constraint in m_constraints)
			{
				constraint.GenerateEquation(group);
			}

			return group;
		}

		#region implement BMIVariableProvider

		/// <summary>
		/// Within one round a named symbol maps to one variable: the first request creates it, and
		/// later requests return it, e.g. x asked for twice gives the same ID. A null entry left by
		/// a reset is replaced. An empty name gets a fresh anonymous variable on every call.
		/// </summary>
		Variable BMIVariableProvider.GetVariable(string givenName)
		{
			if (!String.IsNullOrEmpty(givenName))
			{
				if (m_variables.ContainsKey(givenName))
				{
					Variable result = m_variables[givenName];
					if (result == null)
					{
						result = CreateVariable();
						m_variables[givenName] = result;
					}
					return result;
				}

				Variable variable = CreateVariable();
				m_variables[givenName] = variable;
				return variable;
			}

			return CreateVariable();
		}

		private Variable CreateVariable()
		{
			// IDs are handed out in the same order the variables are appended, so after a reset
			// GetVariable(id) returns the variable with that ID.
			Variable variable = new Variable() { ID = m_varId++ };
			m_vars.Add(variable);
			return variable;
		}

		public int VariableCount
		{
			get
			{
				return m_vars.Count;
			}
		}

		public Variable GetVariable(int index)
		{
			return m_vars[index];
		}

		#endregion

		/// <summary>
		/// Takes the longest bar and adds a 10% margin, e.g. bars of 60 and 80 give 88; with no
		/// bars the extent is 0.
		/// </summary>
		private void CalculateExtent()
		{
			double extent = 0;

			foreach (BMBar bar in m_bars)
			{
				double size = bar.Size;
				if (size > extent)
				{
					extent = size;
				}
			}

			m_extent = extent * 1.1;
		}
	}



	/// <summary>
	/// Node of a box tree inside one bar: a leaf is an atomic box, and a box with children is the
	/// sum of its children. IsRoot marks the bar's own top box, which is never listed as atomic and
	/// gets no variable while childless.
	/// </summary>
	public class BMBox : BMElement
	{
		private BMBar m_bar;
		private List<BMBox> m_childBoxes = new List<BMBox>();
		private double m_units = 1;
		private static Random m_random = new Random();

		public BMBox(BMBar bar, BMElement parent, BMBoxSize size)
			: base(parent)
		{
			this.BoxSize = size;
			m_bar = bar;
			m_units = 1;
			this.StrokeStyle = BMStrokeStyle.Solid;
			this.IsRoot = false;
		}

		public BMBar Bar
		{
			get { return m_bar; }
			set  {  m_bar = value; }
		}

		public bool IsRoot { get; set; }

		public BMSizeType SizeType
		{
			get
			{
				return this.BoxSize.SizeType;
			}
		}

		public BMColor? StrokeColor { get; set; }

		public BMColor? FillColor { get; set; }

		public BMStrokeStyle StrokeStyle { get; set; }

		/// <summary>
		/// Setting changes only an unknown size, but the parent is notified either way. The parent
		/// re-sums its own size, so the change climbs the tree.
		/// </summary>
		public double Size
		{
			get
			{
				return this.BoxSize.Size;
			}
			set
			{
				SetSize(value);
				this.Parent.OnSizeChanged(this, value);
			}
		}

		/// <summary>
		/// A constant returns its own size. An unknown with children returns the recursive sum of
		/// its children, e.g. children of 10 and a guessed 5 give 15. A childless unknown returns
		/// its current guess.
		/// </summary>
		public double GetSize()
		{
			if (this.SizeType == BMSizeType.Constant)
			{
				return this.BoxSize.Size;
			}

			if (m_childBoxes.Count > 0)
			{
				double size = 0;
				foreach (BMBox box in m_childBoxes)
				{
					size += box.GetSize();
				}
				return size;
			}

			return this.BoxSize.Size;
		}

		private void SetSize(double size)
		{
			if (this.SizeType == BMSizeType.Unknown)
			{
				this.BoxSize.Size = size;
			}
		}

		public bool BelongsTo(BMElement ancestor)
		{
			for (BMElement element = this.Parent; element != null; element = element.Parent)
			{
				if (element == ancestor)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Assigning through the Size setter re-sums this box and notifies its own parent in turn.
		/// </summary>
		public override void OnSizeChanged(BMBox box, double newSize)
		{
			//
			// Updates the size
			//
			this.Size = GetSize();
		}

		/// <summary>
		/// Setting units reaches a child only when there is exactly one child, and then passes on
		/// down that chain.
		/// </summary>
		public double Units
		{
			get
			{
				return m_units;
			}
			set
			{
				m_units = value;
				if (m_childBoxes.Count == 1)
				{
					m_childBoxes[0].Units = value;
				}
			}
		}

		public int ChildBoxCount
		{
			get
			{
				return m_childBoxes.Count;
			}
		}

		public BMBox GetChildBox(int index)
		{
			return m_childBoxes[index];
		}

		/// <summary>
		/// Appends leaves to the caller's list in left-to-right order; a childless root adds
		/// nothing.
		/// </summary>
		public void GetAtomicBoxes(List<BMBox> atomicBoxes)
		{
			if (m_childBoxes.Count > 0)
			{
				foreach (BMBox box in m_childBoxes)
				{
					box.GetAtomicBoxes(atomicBoxes);
				}
			}
			else
			{
				//
				// Root no need to add it.
				//

				if (!this.IsRoot)
					atomicBoxes.Add(this);
			}
		}

		public BMBox GetFirstAtomicBox()
		{
			if (m_childBoxes.Count > 0)
			{
				return m_childBoxes.First().GetFirstAtomicBox();
			}

			return this;
		}

		public BMBox GetLastAtomicBox()
		{
			if (m_childBoxes.Count > 0)
			{
				return m_childBoxes.Last().GetLastAtomicBox();
			}

			return this;
		}

		public BMBox Add(BMBoxSize size)
		{
			// The child shares this box's bar and has this box as parent, so its size changes
			// notify this box.
			BMBox box = new BMBox(m_bar, this, size);
			m_childBoxes.Add(box);
			return box;
		}

		public BMBox Add(BMBoxSize size, BMColor? fill, BMColor? stroke, BMStrokeStyle strokeStyle)
		{
			BMBox box = this.Add(size);
			box.FillColor = fill;
			box.StrokeColor = stroke;
			box.StrokeStyle = strokeStyle;
			return box;
		}

		/// <summary>
		/// A leaf splits into two children ordered by side. A box with exactly one child passes the
		/// cut on to that child. A box with two or more children throws. Both new children inherit
		/// this box's fill, stroke and stroke style.
		/// </summary>
		public void Cut(BMSide from, BMBoxSize size)
		{
			if (m_childBoxes.Count > 1)
			{
				throw new NonatomicBoxException(this, "The box has already been cut.");
			}
			else if (m_childBoxes.Count == 1)
			{
				BMBox child = m_childBoxes[0];
				child.Cut(from, size);
				return;
			}

			//    size   size : inputted box size
			//  +------+------+
			//  |      |      |
			//  +------+------+
			BMColor? fill = this.FillColor;
			BMColor? stroke = this.StrokeColor;
			BMStrokeStyle strokeStyle = this.StrokeStyle;
			switch (from)
			{
				case BMSide.Left:
					//should not use named argument.
					CutFromLeft(size, fill, stroke, strokeStyle);
					break;
				case BMSide.Right:
					CutFromRight(size, fill, stroke, strokeStyle);
					break;
			}
		}

		/// <summary>
		/// Puts the cut piece first, then the rest (own size minus the cut). Constant from
		/// constant: 10 cut by 4 gives 4 and 6, and a negative rest throws. Any case with an
		/// unknown makes the rest a new anonymous unknown. If the guessed rest is negative, a guess
		/// is redrawn and the rest recomputed.
		/// </summary>
		private void CutFromLeft(BMBoxSize size, BMColor? fill, BMColor? stroke, BMStrokeStyle strokeStyle)
		{
			switch (this.SizeType)
			{
				case BMSizeType.Constant:
					switch (size.SizeType)
					{
						case BMSizeType.Constant:
							BMConstantBoxSize rest = new BMConstantBoxSize(this.BoxSize.Size - size.Size);

							if (rest.Size < 0)
							{
								throw new InvalidSizeException(size, "The size to be cut is too big");
							}

							this.Add(size, fill, stroke, strokeStyle);
							this.Add(rest, fill, stroke, strokeStyle);
							break;

						case BMSizeType.Unknown:
							BMUnknownBoxSize unknownRest = this.Bar.Model.GetUnknownSize(null, 1, false);
							unknownRest.Size = this.BoxSize.Size - size.Size;
							this.Add(size, fill, stroke, strokeStyle);
							var unknownRestBox = this.Add(unknownRest, fill, stroke, strokeStyle);
							// The rest box is added before this check so its later assignment goes
							// through the Size setter and this box re-sums.
							if (unknownRest.Size < 0)
							{
								// The cut's guess is redrawn within 25% to 75% of this constant
								// box, e.g. a box of 40 gives Next(10, 30), 10 to 29.
								double min = this.BoxSize.Size * 0.25;
								double max = this.BoxSize.Size * 0.75;
								this.Bar.Model.AdjustUnknownSize((BMUnknownBoxSize)size, min, max);
								unknownRestBox.Size = this.BoxSize.Size - size.Size;
							}
							break;
					}
					break;

				case BMSizeType.Unknown:
					switch (size.SizeType)
					{
						case BMSizeType.Constant:
							BMUnknownBoxSize rest = this.Bar.Model.GetUnknownSize(null, 1, false);
							rest.Size = this.BoxSize.Size - size.Size;
							this.Add(size, fill, stroke, strokeStyle);
							var restBox = this.Add(rest, fill, stroke, strokeStyle);
							if (rest.Size < 0)
							{
								// This box's own guess is redrawn to 1.5 to 2.5 times the cut,
								// e.g. a cut of 10 gives 15 to 24, so the rest becomes positive.
								double min = size.Size * 1.5;
								double max = size.Size * 2.5;
								this.Bar.Model.AdjustUnknownSize((BMUnknownBoxSize)this.BoxSize, min, max);
								restBox.Size = this.BoxSize.Size - size.Size;
							}
							break;

						case BMSizeType.Unknown:
							//    size   size : inputted box size
							//  ?   ?  + ?  + ?  =  ?
							// 0.5  0   0.2  0.3
							BMUnknownBoxSize unknownRest = this.Bar.Model.GetUnknownSize(null, 1, false);
							unknownRest.Size = this.BoxSize.Size - size.Size;
							this.Add(size, fill, stroke, strokeStyle);
							var unknownRestBox = this.Add(unknownRest, fill, stroke, strokeStyle);
							if (unknownRest.Size < 0)
							{
								double min = size.Size * 1.5;
								double max = size.Size * 2.5;
								this.Bar.Model.AdjustUnknownSize((BMUnknownBoxSize)this.BoxSize, min, max);
								unknownRestBox.Size = this.BoxSize.Size - size.Size;
							}
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Same cases and redraw rules as CutFromLeft, but the rest box comes first and the cut
		/// piece last.
		/// </summary>
		private void CutFromRight(BMBoxSize size, BMColor? fill, BMColor? stroke, BMStrokeStyle strokeStyle)
		{
			switch (this.SizeType)
			{
				case BMSizeType.Constant:
					switch (size.SizeType)
					{
						case BMSizeType.Constant:
							BMConstantBoxSize rest = new BMConstantBoxSize(this.BoxSize.Size - size.Size);

							if (rest.Size < 0)
							{
								throw new InvalidSizeException(size, "The size to be cut is too big");
							}
							this.Add(rest, fill, stroke, strokeStyle);
							this.Add(size, fill, stroke, strokeStyle);
							break;

						case BMSizeType.Unknown:
							BMUnknownBoxSize unknownRest = this.Bar.Model.GetUnknownSize(null, 1, false);
							unknownRest.Size = this.BoxSize.Size - size.Size;
							var unknownRestBox = this.Add(unknownRest, fill, stroke, strokeStyle);
							this.Add(size, fill, stroke, strokeStyle);
							if (unknownRest.Size < 0)
							{
								double min = this.BoxSize.Size * 0.25;
								double max = this.BoxSize.Size * 0.75;
								this.Bar.Model.AdjustUnknownSize((BMUnknownBoxSize)size, min, max);
								unknownRestBox.Size = this.BoxSize.Size - size.Size;
							}
							break;
					}
					break;

				case BMSizeType.Unknown:
					switch (size.SizeType)
					{
						case BMSizeType.Constant:
							BMUnknownBoxSize rest = this.Bar.Model.GetUnknownSize(null, 1, false);
							rest.Size = this.BoxSize.Size - size.Size;
							var restBox = this.Add(rest, fill, stroke, strokeStyle);
							this.Add(size, fill, stroke, strokeStyle);
							if (rest.Size < 0)
							{
								double min = size.Size * 1.5;
								double max = size.Size * 2.5;
								this.Bar.Model.AdjustUnknownSize((BMUnknownBoxSize)this.BoxSize, min, max);
								restBox.Size = this.BoxSize.Size - size.Size;
							}
							break;

						case BMSizeType.Unknown:
							//    size   size : inputted box size
							//  ? + ?  +  ?  ? =  ?
							//  0   0.2 0.3 0.5
							BMUnknownBoxSize unknownRest = this.Bar.Model.GetUnknownSize(null, 1, false);
							unknownRest.Size = this.BoxSize.Size - size.Size;
							var unknownRestBox = this.Add(unknownRest, fill, stroke, strokeStyle);
							this.Add(size, fill, stroke, strokeStyle);
							if (unknownRest.Size < 0)
							{
								double min = size.Size * 1.5;
								double max = size.Size * 2.5;
								this.Bar.Model.AdjustUnknownSize((BMUnknownBoxSize)this.BoxSize, min, max);
								unknownRestBox.Size = this.BoxSize.Size - size.Size;
							}
							break;

						default:
							break;

					}
					break;
			}
		}

		/// <summary>
		/// Splits a leaf into one child per ratio, in list order. A constant box of 12 with ratios
		/// [1, 2, 3] (total 6) gives constants 2, 4 and 6. An unknown box gets one new anonymous
		/// unknown seeded with its own size, and each part comes from that unknown through
		/// Scale(ratio / total). An empty list adds no children.
		/// </summary>
		public void Cut(List<double> ratios)
		{
			if (m_childBoxes.Count > 1)
			{
				throw new NonatomicBoxException(this, "The box has already been cut.");
			}
			else if (m_childBoxes.Count == 1)
			{
				BMBox child = m_childBoxes[0];
				child.Cut(ratios);
				return;
			}

			BMColor? fill = this.FillColor;
			BMColor? stroke = this.StrokeColor;
			BMStrokeStyle strokeStyle = this.StrokeStyle;

			double total = ratios.Sum();
			switch (this.SizeType)
			{
				case BMSizeType.Constant:
					//
					// Cut the box in proportion to the ratios.
					//
					foreach (var ratio in ratios)
					{
						var part = new BMConstantBoxSize(this.BoxSize.Size * ratio / total);
						this.Add(part, fill, stroke, strokeStyle);
					}
					break;

				case BMSizeType.Unknown:
					var unknownSize = this.Bar.Model.GetUnknownSize(null, 1, false);
					unknownSize.Size = this.BoxSize.Size;
					foreach (var ratio in ratios)
					{
						var part = unknownSize.Scale(ratio/total);
						this.Add(part, fill, stroke, strokeStyle);
					}
					break;
			}
		}

		/// <summary>
		/// Children are cleared first, then this box; constant sizes keep their Var.
		/// </summary>
		public void ResetVariables()
		{
			if (m_childBoxes.Count > 0)
			{
				foreach (BMBox box in m_childBoxes)
				{
					box.ResetVariables();
				}
			}

			ResetVariable();
		}

		private void ResetVariable()
		{
			if (this.SizeType == BMSizeType.Unknown)
			{
				this.BoxSize.Var = null;
			}
		}

		/// <summary>
		/// Children first; each unknown box gets the variable for its symbol, seeded with the
		/// current guess and HasValue false. A childless root is skipped, so it adds no variable.
		/// </summary>
		public void AssignVariables(BMIVariableProvider varProvider)
		{
			if (m_childBoxes.Count > 0)
			{
				foreach (BMBox box in m_childBoxes)
				{
					box.AssignVariables(varProvider);
				}
			}

			if (this.BoxSize.SizeType == BMSizeType.Unknown)
			{
				if (!this.IsRoot || m_childBoxes.Count > 0)
				{
					var unknownSize = this.BoxSize as BMUnknownBoxSize;
					this.BoxSize.Var = varProvider.GetVariable(unknownSize.Symbol);
					this.BoxSize.Var.Value = this.BoxSize.Size;
					this.BoxSize.Var.HasValue = false;
				}
			}
		}

		/// <summary>
		/// For each box with children, builds one equation. Child unknowns with their coefficients,
		/// minus this box's own unknown term, go on the left. This box's constant minus the child
		/// constants goes on the right. For example, a constant box of 20 holding 3x and 5 reads as
		/// 3x = 20 - 5. Then it recurses into the children.
		/// </summary>
		public void GenerateEquation(EquationGroup group)
		{
			if (m_childBoxes.Count > 0)
			{
				Equation equation = new Equation();

				foreach (BMBox box in m_childBoxes)
				{
					switch (box.SizeType)
					{
						case BMSizeType.Constant:
							equation.AddTermToRight(new ConstantTerm(-box.BoxSize.Size));
							break;

						case BMSizeType.Unknown:
							var unknownBoxSize = box.BoxSize as BMUnknownBoxSize;
							equation.AddTermToLeft(new ProductTerm(unknownBoxSize.Var, unknownBoxSize.Coefficient));
							break;
					}
				}

				switch (this.SizeType)
				{
					case BMSizeType.Constant:
						equation.AddTermToRight(new ConstantTerm(this.BoxSize.Size));
						break;

					case BMSizeType.Unknown:
						var ownUnknownSize = this.BoxSize as BMUnknownBoxSize;
						equation.AddTermToLeft(new ProductTerm(ownUnknownSize.Var, -ownUnknownSize.Coefficient));
						break;
				}

				// An equation with no unknown term has nothing to solve and is dropped.
				if (equation.LeftTerms.Count > 0)
				{
					group.AddEquation(equation);
				}

				foreach (BMBox box in m_childBoxes)
				{
					box.GenerateEquation(group);
				}
			}
		}
	}
}
