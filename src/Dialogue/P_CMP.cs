/*
 * Conversation script conditions that compare a variable with a constant or with a second
 * variable, using the six operators EQ, NE, LT, LE, GT and GE. Setting oper maps each operator to
 * an expected CompareTo sign plus a negate flag. DoCompare turns a comparison into a bool from
 * those two fields. Run reads the values from the conversation's variables each time it is called.
 */
namespace Dialogue {
 public class P_CMP_base  {

  protected int compareType;
  protected bool negate;
  private string m_Oper;
  
  protected string oper
  {
    get { return m_Oper; }
    set
    {
      m_Oper = value;
      // Three signs cover six operators: LE is "not greater" (sign 1, negated) and GE is "not
      // less" (sign -1, negated); an unknown operator logs an error and falls back to EQ.
      switch (value)
      {
        case "EQ":
          compareType=0;
          negate=false;
          break;
        case "NE":
          compareType=0;
          negate=true;
          break;
        case "LT":
          compareType=-1;
          negate=false;
          break;
        case "LE":
          compareType=1;
          negate=true;
          break;
        case "GT":
          compareType=1;
          negate=false;
          break;
        case "GE":
          compareType=-1;
          negate=true;
          break;
        default:
          UnityEngine.Debug.LogError("Unknown comparison operator "+value);
          compareType=0;
          negate=false;
          break;
      }
    }
  }
 
  protected bool DoCompare(object val1,object val2)
  {
	  // A null value is compared as the float 0.0f. Example: null against a float constant 0 with
	  // EQ gives CompareTo 0, which equals compareType 0, so the result is true.
	  if (val1==null)
	    val1=0.0f;
	  if (val2==null)
	    val2=0.0f;
    int result=0;
    try
    {
      if (val1==null && val2==null) 
		 result=0;
       else if (val1==null || val2==null) 
        return !negate;
      else if ((val1 is System.IComparable) && (val2 is System.IComparable)) 
      { 
        result=((System.IComparable)val1).CompareTo(val2);
      } else 
      {
        // Values that are not both IComparable are compared by their ToString text.
        result=val1.ToString().CompareTo(val2.ToString());
      }
    } catch(System.ArgumentException) { 
      UnityEngine.Debug.LogError("THREW!"); 
      // Values of different types fail the sign test: EQ, LT and GT give false while NE, LE and
      // GE give true.
      return negate;
    }
    // Only the sign of the result is used, so CompareTo returning 5 or 1 counts the same. Example:
    // GE with 3 vs 5 gives sign -1, which equals compareType -1, so the result is !negate, which
    // is false.
    return (System.Math.Sign(result)!=compareType)?negate:!negate;
  }  
}

public class P_CMP: P_CMP_base, IScriptCommand 
{  
  private string varName;
  private object value;
  public P_CMP(string n, float v, string op) 
  {
	varName = Utilities.FormatVarName(n);
	value = v;  
    oper=op;  
  }

  public P_CMP(string n, string v, string op) 
  {
	varName = Utilities.FormatVarName(n);
	value = v;  
    oper=op;  
  }


  public bool Run(Conversation state) 
  {
    return DoCompare(state.variables[varName],value);
  }
  
  public override string ToString() 
  {
    // String constants print with a # prefix, so a string value red shows as #red while a float 2
    // shows as 2.
    return System.String.Format("{0} {1}, {2}\n",oper,varName,(value is string)?("#"+value.ToString()):value);
  }  
}

public class P_CMP_var: P_CMP_base, IScriptCommand {

  private string varName;
  private string varName2;
    
  public P_CMP_var(string v1, string v2, string op) {
	varName = Utilities.FormatVarName(v1);
  	varName2 = Utilities.FormatVarName(v2); 
    oper=op;    
  }

  public bool Run(Conversation state) {
    return DoCompare(state.variables[varName],state.variables[varName2]);
  }

  public override string ToString() 
  {
    return System.String.Format("{0} {1}, {2}\n",oper,varName,varName2);
  }  
}
}
