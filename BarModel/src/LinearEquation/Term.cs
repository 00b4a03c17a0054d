/*
 * Linear equations are built from terms, collected into a group and solved by Gauss-Jordan
 * elimination into values stored back on the variables. Equation keeps one merged term per
 * variable ID on the left and one constant on the right, and writes itself as a matrix row. When
 * there are fewer equations than variables, EquationGroup pins enough free variables to their
 * current values plus a shift. It then retries with a larger shift while any solved value is
 * negative. EquationSolver only accepts an n by n+1 augmented matrix, which it overwrites.
 */
namespace BarModel.LinearEquation
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public abstract class Term
  {
    public enum TermType
    {
      Constant,
      Product
    }

    public abstract TermType Type { get; }

    public abstract double Constant { get;  set; }

    public abstract Variable Var { get; }
  }


  public class ConstantTerm : Term
  {
    public ConstantTerm( double value )
    {
      m_constant = value;
    }

    public override TermType Type
    {
      get { return TermType.Constant; }
    }

    public override double Constant
    {
      get { return m_constant; }

      set { m_constant = value; }
    }

    public override Variable Var
    {
      get { return null; }
    }

    public override string ToString()
    {
      return m_constant.ToString();
    }

    private double m_constant;
  }

  public class Equation
  {
    public System.Collections.Generic.List<Term> LeftTerms
    {
      get
      {
        return m_left.Values.ToList();
      }
    }

    public ConstantTerm RightTerms
    {
      get
      {
        return m_right;
      }
    }

    /// <summary>
    /// Terms for the same variable ID are merged. The coefficient is added into the term stored
    /// first, so that term object is changed: 2·x1 followed by 3·x1 leaves a single 5·x1.
    /// </summary>
    public void AddTermToLeft( Term term )
    {
      if( term.Type == Term.TermType.Constant )
      {
        throw new Exception( "Must be unknown" );
      }

      if( m_left.ContainsKey( term.Var.ID ) )
      {
        m_left[ term.Var.ID ].Constant += term.Constant;
      }
      else
      {
        m_left[ term.Var.ID ] = term;
      }

    }

    /// <summary>
    /// All constants collapse into one right-hand value by summation.
    /// </summary>
    public void AddTermToRight( Term term )
    {
      if( term.Type == Term.TermType.Product )
      {
        throw new Exception( "Must be constant" );
      }

      m_right.Constant += term.Constant;
    }

    /// <summary>
    /// Variable IDs are used directly as column indexes, so they must lie between 0 and
    /// constColumn-1. Cells for variables absent from this equation are left as they were.
    /// </summary>
    public void SetMatrix( double[,] m, int row, int constColumn )
    {
      foreach( var term in m_left.Values )
      {
        m[ row, term.Var.ID ] = term.Constant;
      }

      m[ row, constColumn ] = m_right.Constant;
    }

    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      bool first = true;
      foreach( Term term in m_left.Values )
      {
        if( !first && term.Constant > 0 )
        {
          sb.Append( " + " );
        }

        sb.AppendFormat( "{0} x{1}", term.Constant, term.Var.ID );
        first = false;
      }

      sb.Append( " = " );
      sb.Append( m_right.Constant.ToString() );

      return sb.ToString();
    }

    private System.Collections.Generic.Dictionary< int, Term > m_left = new System.Collections.Generic.Dictionary< int, Term >();
    private ConstantTerm m_right = new ConstantTerm( 0 );
  }


  public class EquationGroup
  {
    public EquationGroup( BMIVariableProvider vars )
    {
      m_vars = vars;

    }

    public System.Collections.Generic.List<Equation> Equations
    {
      get
      {
        return m_equations;
      }
    }

    /// <summary>
    /// An equation with no unknowns on the left is dropped without notice.
    /// </summary>
    public void AddEquation( Equation equation )
    {
      if( equation.LeftTerms.Count > 0 )
      {
        m_equations.Add( equation );
      }
    }

    /// <summary>
    /// With more equations than variables, the matrix is not n by n+1, so the solver throws and
    /// SolveEquations returns false.
    /// </summary>
    public bool Solve()
    {
      if( m_equations.Count < m_vars.VariableCount )
      {
        return SolveSparseEquations();
      }

      return SolveEquations();
    }


    /// <summary>
    /// The extra rows pin chosen variables to Value + delta. If any solved value is negative, delta
    /// grows and the attempt is repeated, up to TRIALS times. Variables are written only from a
    /// result that passes the check.
    /// </summary>
    private bool SolveSparseEquations()
    {
      double[,] mtx = BuildMatrix();
      var subgraphs = GetDependentVariableSets( mtx );

      try
      {
        int trials = 0;
        bool done = false;
        double delta = 0;
        while( !done && trials < TRIALS )
        {
          trials++;
          double[,] edited = new double[ m_vars.VariableCount, m_vars.VariableCount + 1 ];
          CopyMatrix( edited, mtx );

          if( !MakeEquationsSolvable( edited, delta, subgraphs ) )
          {
            return false;
          }

          double[] result = EquationSolver.Solve( edited );
          if( result == null )
          {
            return false;
          }

          if( IsResultValid( result ) )
          {
            for( int i = 0; i < result.Length; i++ )
            {
              m_vars.GetVariable( i ).Value = result[ i ];
            }

            return true;
          }

          //else try again

          AdjustDelta( edited, result, ref delta );
        }

        //retry faild for a certain number of times

        return false;
      }
      catch( Exception )
      {
        return false;
      }
    }

    private void CopyMatrix( double[,] target, double[,] source )
    {
      // Array.Copy treats both arrays as flat row-major data. Because both have VariableCount+1
      // columns, the equation rows land in the top rows of target, and the rows below stay zero
      // for the pins.
      Array.Copy( source, target, source.GetLength( 0 ) * source.GetLength( 1 ) );
    }

    /// <summary>
    /// Each equation starts as the set of columns where it has a nonzero coefficient. Overlapping
    /// sets are merged, and the scan restarts after every merge until no two sets overlap, which
    /// yields the connected groups. For example, {0,1}, {2} and {1,3} become {0,1,3} and {2}. A
    /// variable that appears in no equation is in no set.
    /// </summary>
    private List<System.Collections.Generic.HashSet<int>> GetDependentVariableSets( double[,] mtx )
    {
      var result = new List<System.Collections.Generic.HashSet<int>>();
      for( int i = 0; i < m_equations.Count; i++ )
      {
        var set = new System.Collections.Generic.HashSet<int>();
        for( int v = 0; v < m_vars.VariableCount; v++ )
        {
          if( mtx[ i, v ] != 0 )
          {
            set.Add( v );
          }
        }

        result.Add( set );
      }

      bool hasMerge = false;
      do
      {
        hasMerge = false;
        for( int i = 0; i < result.Count; i++ )
        {
          for( int j = i + 1; j < result.Count; j++ )
          {
            if( result[ i ].Overlaps( result[ j ] ) )
            {
              result[ i ].UnionWith( result[ j ] );
              result.RemoveAt( j );
              hasMerge = true;
              break;
            }
          }

          if( hasMerge )
          {
            break;
          }
        }
      }
      while( hasMerge );

      return result;
    }

    /// <summary>
    /// Zero is accepted here; only negative values fail the check.
    /// </summary>
    private bool IsResultValid( double[] result )
    {
      return result.Min() >= 0;
    }

    /// <summary>
    /// The new delta depends only on the most negative result: a minimum of -10 gives 10 + 10/5 =
    /// 12. Every pinned variable is shifted by this same amount on the next trial.
    /// </summary>
    private void AdjustDelta( double[,] mtx, double[] result, ref double delta )
    {
      double min = result.Min();
      delta = Math.Abs( min );
      delta = delta + delta / DELTA_RATIO;
    }

    private bool SolveEquations()
    {
      double[,] mtx = BuildMatrix();

      try
      {
        double[] result = EquationSolver.Solve( mtx );

        // Here zero counts as invalid too, unlike the sparse path, which accepts values of 0 or
        // more. No variable is set unless every value is valid.
        if( result == null || result.Any( value => value <= 0 ) )
        {
          return false;
        }

        for( int i = 0; i < result.Length; i++ )
        {
          m_vars.GetVariable( i ).Value = result[ i ];
        }

        return true;
      }
      catch( Exception )
      {
        return false;
      }
    }

    private double[,] BuildMatrix()
    {
      // There is one row per equation, and the final column holds the right-hand constants.
      double[,] m = new double[ m_equations.Count, m_vars.VariableCount + 1 ];
      int constColumn = m_vars.VariableCount;

      for( int i = 0; i < m_equations.Count; i++ )
      {
        Equation equation = m_equations[ i ];
        equation.SetMatrix( m, i, constColumn );
      }

      return m;
    }

    private bool MakeEquationsSolvable( double[,] mtx, double delta, List< System.Collections.Generic.HashSet<int> > subgraphs )
    {
      //there are fewer equations than variables
      //here we need to select some variables to set to known values
      //to obtain a non-ambiguous solution

      int count = m_vars.VariableCount - m_equations.Count;
      var vars = SelectVariables( mtx, count, subgraphs );
      if( vars.Count == count )
      {
        int row = m_equations.Count;
        int constColumn = m_vars.VariableCount;

        foreach( var v in vars )
        {          
          var variable = m_vars.GetVariable( v );
          mtx[ row, v ] = 1;
          // A variable that has never been assigned has a Value of 0, so its pin is delta.
          mtx[ row, constColumn ] = variable.Value + delta;
          row++;
        }

        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Picks variables not already fixed by a single-variable equation. A connected set takes no
    /// more picks than it has variables beyond its equations, so that pinning does not
    /// over-constrain one group.
    /// </summary>
    private List<int> SelectVariables( double[,] mtx, int diff, List< System.Collections.Generic.HashSet<int> > subgraphs )
    {
      List<int> result = new List<int>();
      for( int v = 0; v < m_vars.VariableCount; v++ )
      {
        bool found = false;
        // v counts as already fixed when some equation has v as its only nonzero coefficient.
        for( int i = 0; i < m_equations.Count; i++ )
        {
          if( mtx[ i, v ] != 0 )
          {
            bool hasOtherVar = false;
            for( int j = 0; j < m_vars.VariableCount; j++ )
            {
              if( j != v && mtx[ i, j ] != 0 )
              {
                hasOtherVar = true;
                break;
              }
            }

            if( !hasOtherVar )
            {
              found = true;
              break;
            }
          }
        }

        if( !found )
        {
          // How many variables of v's connected set its equations leave free; one if v is in none.
          var set = subgraphs.FirstOrDefault( s => s.Contains( v ) );
          int free = set == null ? 1 : set.Count - Enumerable.Range( 0, m_equations.Count ).Count( i => set.Any( c => mtx[ i, c ] != 0 ) );
          if( result.Count( r => HasRelationWith( v, r, subgraphs ) ) < free )
          {
            result.Add( v );
            // The search stops as soon as enough variables are picked. If the loop ends with
            // fewer, MakeEquationsSolvable fails.
            if( result.Count == diff )
            {
              break;
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Two variables are related when they share a connected set. A variable in no set is related
    /// to nothing, including itself.
    /// </summary>
    private bool HasRelationWith( int var1, int var2, List< System.Collections.Generic.HashSet<int> > subgraphs )
    {
      return subgraphs.Any( set => set.Contains( var1 ) && set.Contains( var2 ) );
    }

    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      foreach( Equation eq in m_equations )
      {
        sb.AppendLine( eq.ToString() );
      }

      return sb.ToString();
    }

    const int TRIALS = 5;
    const double DELTA_RATIO = 5;


    private BMIVariableProvider m_vars;
    private List<Equation> m_equations = new List<Equation>();
  }

  /// <summary>
  /// Gauss-Jordan elimination is done in place, so the caller's array is overwritten. The result
  /// holds one value per row, indexed by column.
  /// </summary>
  public class EquationSolver
  {
    public static double[] Solve( double[,] equationMatrix )
    {
      if( equationMatrix.GetLength( 0 ) + 1 == equationMatrix.GetLength( 1 ) )
      {
        int equations = equationMatrix.GetLength( 0 );

        //  convert to a triangle matrix
        for( int i = 0; i < equations; i++ )
        {
          // A zero pivot is repaired by adding the first later row that has a nonzero entry in
          // this column. If no such row exists, the column cannot be solved, and the method
          // throws.
          if( equationMatrix[ i, i ] == 0 )
          {
            int j = i + 1;
            for( ; j < equations; j++ )
            {
              if( equationMatrix[ j, i ] != 0 )
              {
                for( int k = i; k < equations + 1; k++ )
                {
                  equationMatrix[ i, k ] += equationMatrix[ j, k ];
                }

                break;
              }
            }

            if( j == equations )
            {
              throw new Exception( "Same equation repeated. Can't solve it" );
            }
          }

          // j runs from right to left so that the pivot cell itself is divided last and keeps its
          // value as the divisor for the cells to its right.
          for( int j = equations; j >= i; j-- )
          {
            equationMatrix[ i, j ] /= equationMatrix[ i, i ];
          }

          for( int j = i + 1; j < equations; j++ )
          {
            // k also runs from right to left, so the factor [j,i] is cleared last and stays valid
            // for every other cell in the row.
            for( int k = equations; k >= i; k-- )
            {
              equationMatrix[ j, k ] -= equationMatrix[ i, k ] * equationMatrix[ j, i ];
            }
          }
        }

        // convert to an identity matrix
        for( int i = equations - 1; i > 0; i-- )
        {
          for( int j = i - 1; j >= 0; j-- )
          {
            equationMatrix[ j, equations ] -= equationMatrix[ j, i ] * equationMatrix[ i, equations ];
            equationMatrix[ j, i ] = 0;
          }
        }

        double[] result = new double[ equations ];
        for( int i = 0; i < equations; i++ )
        {
          result[ i ] = equationMatrix[ i, equations ];
        }
        return result;
      }
      else
      {
        throw new Exception( "These equation matrix can't be solved" );
      }
    }
  }
}
