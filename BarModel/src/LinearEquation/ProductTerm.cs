/*
 * A term of the form coefficient times variable. Its Constant can be set, so Equation can merge
 * like terms into an existing term.
 */
namespace BarModel.LinearEquation
{
  public class ProductTerm : Term
  {
    public ProductTerm( Variable v, double constant )
    {
      m_constant = constant;
      m_var = v;
    }


    public override TermType Type
    {
      get { return TermType.Product; }
    }

    public override double Constant
    {
      get { return m_constant; }

      set { m_constant = value; }
    }

    public override Variable Var
    {
      get { return m_var; }
    }

    private double m_constant;
    private Variable m_var;
  }
}
