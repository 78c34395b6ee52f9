/*
 * Parses a small boolean expression over FSM variables into a tree, evaluates it, stores the
 * result in storeResult and sends onTrue when it holds. The parsed tree is cached with the text it
 * came from, so the expression is reparsed only when its string changes. Variable wraps one bool,
 * int, float or string value and supplies comparisons and truthiness. EvalElement nodes combine
 * Variables with comparison and logical operators. Bad expressions and type mismatches surface as
 * exceptions, which ErrorCheck turns into messages.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory(ActionCategory.Logic), HutongGames.PlayMaker.Tooltip("Evaluate expression and send event")]
public class EvaluateExpression : FsmStateAction
{
    public FsmString expression;
    public FsmEvent onTrue;
    public FsmBool storeResult;
    public bool EveryFrame = true;

    /// <summary>
    /// Exactly one of the four typed references is set, one per constructor, and the operators tell
    /// the type by which one is non-null. Literal constructors wrap the value in a new FsmInt,
    /// FsmFloat or FsmBool.
    /// </summary>
    private class Variable
    {
        private enum CompType
        {
            Equal,
            LargerThan,
            SmallerThan,
            LargerOrEqual,
            SmallerOrEqual
        }

        private FsmBool boolVar;
        private FsmInt intVar;
        private FsmFloat floatVar;
        private FsmString stringVar;

        public Variable(FsmBool var) { boolVar = var; }
        public Variable(FsmInt var) { intVar = var; }
        public Variable(FsmFloat var) { floatVar = var; }
        public Variable(FsmString var) { stringVar = var; }

        public Variable(int val) { intVar = new FsmInt(); intVar.Value = val; }
        public Variable(float val) { floatVar = new FsmFloat(); floatVar.Value = val; }
        public Variable(bool val) { boolVar = new FsmBool(); boolVar.Value = val; }

        /// <summary>
        /// Lookup order is bool, int, float, then string, so a name shared by several variable
        /// types resolves to the first found. Any other variable type, such as a vector, ends in
        /// the exception.
        /// </summary>
        public static Variable Fetch(Fsm fsm, string varName)
        {
            var bool_var = fsm.Variables.FindFsmBool(varName);
            if (bool_var != null) return new Variable(bool_var);

            var int_var = fsm.Variables.FindFsmInt(varName);
            if (int_var != null) return new Variable(int_var);

            var float_var = fsm.Variables.FindFsmFloat(varName);
            if (float_var != null) return new Variable(float_var);

            var string_var = fsm.Variables.FindFsmString(varName);
            if (string_var != null) return new Variable(string_var);

            throw new System.Exception("Variable does not exist or isn't supported type.");
        }

        /// <summary>
        /// Two ints compare as ints. Any mix with a float converts both sides to float, where
        /// equality uses Mathf.Approximately; e.g. int 2 against float 1.5 compares as 2.0f &gt;
        /// 1.5f.
        /// </summary>
        private static bool IntFloatComp(Variable a, Variable b, CompType compType)
        {
            if (a.intVar != null && b.intVar != null)
            {
                switch (compType)
                {
                    case CompType.Equal: return a.intVar.Value == b.intVar.Value;
                    case CompType.LargerThan: return a.intVar.Value > b.intVar.Value;
                    case CompType.SmallerThan: return a.intVar.Value < b.intVar.Value;
                    case CompType.LargerOrEqual: return a.intVar.Value >= b.intVar.Value;
                    case CompType.SmallerOrEqual: return a.intVar.Value <= b.intVar.Value;
                }
            }

            var a_float = a.intVar == null ? a.floatVar.Value : a.intVar.Value;
            var b_float = b.intVar == null ? b.floatVar.Value : b.intVar.Value;
            switch(compType)
            {
                case CompType.Equal: return Mathf.Approximately(a_float, b_float);
                case CompType.LargerThan: return a_float > b_float;
                case CompType.SmallerThan: return a_float < b_float;
                case CompType.LargerOrEqual: return a_float >= b_float;
                case CompType.SmallerOrEqual: return a_float <= b_float;
                default: throw new System.Exception("Invalid IntFloatComp call (should be unreachable)");
            }
        }

        /// <summary>
        /// The left operand's type picks the rule: bool needs bool, string needs string, and int or
        /// float accepts either numeric type. Any other pairing throws instead of returning false.
        /// </summary>
        public static bool operator ==(Variable a, Variable b)
        {
            if (a.boolVar != null)
            {
                if (b.boolVar == null) throw new System.Exception("Can == compare bool only to bool.");
                return a.boolVar.Value == b.boolVar.Value;
            }
            if (a.intVar != null || a.floatVar != null)
            {
                if (b.intVar == null && b.floatVar == null) throw new System.Exception("Can == compare int/float only to int/float");
                return IntFloatComp(a, b, CompType.Equal);
            }
            if (a.stringVar != null)
            {
                if (b.stringVar == null) throw new System.Exception("Can == compare only string to string");
                return a.stringVar.Value == b.stringVar.Value;
            }

            throw new System.Exception("Uninitalized Variable (should be unreachable)");
        }

        public static bool operator !=(Variable a, Variable b) { return !(a == b); }

        /// <summary>
        /// Truthiness of a bare variable: a nonzero int, a nonzero non-NaN float, or a string with
        /// some non-whitespace text. A string holding only spaces is false.
        /// </summary>
        public static explicit operator bool(Variable a)
        {
            if (a.boolVar != null) return a.boolVar.Value;
            if (a.intVar != null) return a.intVar.Value != 0;
            if (a.floatVar != null)
            {
                var val = a.floatVar.Value;
                return val != 0 && !float.IsNaN(val); 
            }
            if (a.stringVar != null) return a.stringVar.Value.Trim().Length > 0;

            throw new System.Exception("Uninitalized Variable (should be unreachable)");
        }

        /// <summary>
        /// This and the other ordering operators accept only int or float on both sides and throw
        /// for bool or string.
        /// </summary>
        public static bool operator >(Variable a, Variable b)
        {
            if (a.intVar != null || a.floatVar != null)
            {
                if (b.intVar != null || b.floatVar != null)
                {
                    return IntFloatComp(a, b, CompType.LargerThan);
                }
            }
            throw new System.Exception("Can > compare int/float only to int/float");
        }

        public static bool operator <(Variable a, Variable b)
        {
            if (a.intVar != null || a.floatVar != null)
            {
                if (b.intVar != null || b.floatVar != null)
                {
                    return IntFloatComp(a, b, CompType.SmallerThan);
                }
            }
            throw new System.Exception("Can < compare int/float only to int/float");
        }

        public static bool operator >=(Variable a, Variable b)
        {

            if (a.intVar != null || a.floatVar != null)
            {
                if (b.intVar != null || b.floatVar != null)
                {
                    return IntFloatComp(a, b, CompType.LargerOrEqual);
                }
            }
            throw new System.Exception("Can >= compare int/float only to int/float");
        }

        public static bool operator <=(Variable a, Variable b)
        {
            if (a.intVar != null || a.floatVar != null)
            {
                if (b.intVar != null || b.floatVar != null)
                {
                    return IntFloatComp(a, b, CompType.SmallerOrEqual);
                }
            }
            throw new System.Exception("Can <= compare int/float only to int/float");
        }
    }

    /// <summary>
    /// A node of the parsed tree. BOOL and comparison nodes are leaves holding Variables; AND, OR
    /// and XOR keep two children, and NOT keeps only right. Each constructor rejects op types that
    /// do not fit its arguments.
    /// </summary>
    private class EvalElement
    {
        public enum OpType
        {
            None,
            BOOL,
            EQU,
            NOTEQU,
            GRT,
            LST,

            AND,
            OR,
            XOR,
            NOT
        }

        private OpType opType;

        private Variable var;
        private Variable compVar;

        private EvalElement left;
        private EvalElement right;

        public EvalElement(OpType opType, Variable var, Variable compVar)
        {
            switch (opType)
            {
                case OpType.EQU: case OpType.NOTEQU: case OpType.GRT: case OpType.LST: break;
                default: throw new System.Exception("Invalid OpType for used Constructor");
            }

            this.opType = opType;
            this.var = var;
            this.compVar = compVar;
        }

        public EvalElement(Variable var)
        {
            this.opType = OpType.BOOL;
            this.var = var;
        }

        public EvalElement(OpType opType, EvalElement left, EvalElement right)
        {
            switch (opType)
            {
                case OpType.AND: case OpType.OR: case OpType.XOR: break;
                default: throw new System.Exception("Invalid OpType for used Constructor");
            }

            this.left = left;
            this.right = right;
            this.opType = opType;
        }

        public EvalElement(OpType opType, EvalElement right)
        {
            switch(opType)
            {
                case OpType.NOT: break;
                default: throw new System.Exception("Invalid OpType for used Constructor");

            }

            this.right = right;
            this.opType = opType;
        }

        /// <summary>
        /// Variables are read at evaluation time, so one cached tree reflects current FSM values on
        /// each call. AND and OR stop after the left side when it decides the result; XOR always
        /// evaluates both sides.
        /// </summary>
        public bool Eval()
        {
            switch (opType)
            {
                case OpType.BOOL: return (bool)var;

                case OpType.EQU: return var == compVar;
                case OpType.NOTEQU: return var != compVar;
                case OpType.GRT: return var > compVar;
                case OpType.LST: return var < compVar;

                case OpType.AND:
                    if (!left.Eval()) return false;
                    return right.Eval();
                case OpType.OR:
                    if (left.Eval()) return true;
                    return right.Eval();
                case OpType.XOR: return left.Eval() ^ right.Eval();
                case OpType.NOT: return !right.Eval();
            }
            throw new System.Exception("InvalidOpType");
        }
    }

    /// <summary>
    /// The cached tree and the exact text it was parsed from; Reset clears both so the next
    /// evaluation parses afresh.
    /// </summary>
    private EvalElement evalTop;
    private string lastParsed;

    public override void Reset()
    {
        expression = null;
        lastParsed = null;
        onTrue = null;
        evalTop = null;
    }

    /// <summary>
    /// With EveryFrame on, onTrue is sent on every frame that the expression holds, not only when
    /// it changes; with it off, the action finishes after the first evaluation.
    /// </summary>
    public override void OnEnter()
    {
        storeResult.Value = Evaluate();
        if(storeResult.Value)
            Fsm.Event(onTrue);
        if (!EveryFrame)
            Finish();
    }

    public override void OnUpdate()
    {
        if (EveryFrame)
        {
            storeResult.Value = Evaluate();
            if (storeResult.Value)
                Fsm.Event(onTrue);
        }
    }

    private bool Evaluate()
    {
        // A blank or null expression yields false without parsing, so onTrue is not sent.
        if (expression.Value == null) return false;
        if (expression.Value.Trim().Length == 0) return false;

        // If Parse throws, lastParsed keeps its old value, so the same text is tried again on the
        // next call.
        if (expression.Value != lastParsed)
        {
            evalTop = Parse(expression.Value);
            lastParsed = expression.Value;
        }

        return evalTop.Eval();
    }

    /// <summary>
    /// Works by splitting the text in this order: a logical operator outside parentheses, a leading
    /// !, enclosing parentheses, a comparison, the @ token, and finally a plain variable name.
    /// </summary>
    private EvalElement Parse(string exp)
    {
        exp = exp.Trim();
        int parensDepth = 0;

        for (int i = 0; i < exp.Length; i++)
        {
            char chr = exp[i];
            if (chr == '(')
            {
                parensDepth++;
                continue;
            }
            else if(chr == ')')
            {
                parensDepth--;
                continue;
            }

            if (parensDepth > 0) continue;

            // The split is at the first top-level &, | or ^, so these share one precedence and
            // group to the right. a & b | c parses as a & (b | c).
            if (chr == '&' || chr == '|' || chr == '^')
            {
                EvalElement.OpType opType = EvalElement.OpType.None;
                switch (chr)
                {
                    case '&': opType = EvalElement.OpType.AND; break;
                    case '|': opType = EvalElement.OpType.OR; break;
                    case '^': opType = EvalElement.OpType.XOR; break;
                }

                var left = exp.Substring(0, i);
                var right = exp.Substring(i + 1);
             
                return new EvalElement(opType, Parse(left), Parse(right));
            }
        }

        // Reached only when no top-level logical operator exists, so ! binds tighter: !a & b
        // splits at & first and becomes (!a) & b.
        if (exp[0] == '!')
        {
            return new EvalElement(EvalElement.OpType.NOT, Parse(exp.Substring(1)));
        }

        // Treats the first and last characters as an enclosing pair and strips them: (a | b)
        // becomes a | b.
        if (exp[0] == '(')
            return Parse(exp.Substring(1, exp.Length - 2));

        // The first =, < or > decides the comparison. An = preceded by ! makes it not-equal, and
        // fixIndex moves back so the ! leaves the left operand. For x != 3, the left side is x and
        // the right side is 3.
        var opIndex = exp.IndexOfAny(new char[] { '=', '<', '>' });
        if (opIndex >= 0)
        {
            int fixIndex = opIndex;
            EvalElement.OpType opType = EvalElement.OpType.None;

            switch (exp[opIndex])
            {
                case '=':
                    if (exp[opIndex - 1] == '!')
                    {
                        opType = EvalElement.OpType.NOTEQU;
                        fixIndex--;
                    }
                    else opType = EvalElement.OpType.EQU;
                    break;
                case '<': opType = EvalElement.OpType.LST; break;
                case '>': opType = EvalElement.OpType.GRT; break;
            }

            Variable compVarA;

            string var = exp.Substring(0, fixIndex).Trim();
            string varB = exp.Substring(opIndex + 1).Trim();
            // A right side that starts with a digit is read as an int literal; anything else is
            // fetched as an FSM variable. The left side is always a variable name, and a right
            // side such as 3.5 makes int.Parse throw.
            if (char.IsDigit(varB[0]))
                compVarA = new Variable(int.Parse(varB));
            else
                compVarA = Variable.Fetch(Fsm, varB);

            return new EvalElement(opType, Variable.Fetch(Fsm, var), compVarA);
        }

        // @ reads storeResult itself, which during evaluation still holds the previous result,
        // because the new one is assigned only after Evaluate returns.
        if (exp == "@") return new EvalElement(new Variable(storeResult));

        return new EvalElement(Variable.Fetch(Fsm, exp));
    }

    /// <summary>
    /// Parses once so that any exception, such as a missing or unsupported variable, is reported as
    /// its message; returning null means no error. Variables are looked up in the FSM as it stands
    /// when the check runs.
    /// </summary>
    public override string ErrorCheck()
    {
        if (expression.Value == null || expression.Value.Trim().Length == 0) return "Missing expression";

        var exp = expression.Value;
        if (exp.Count('(') != exp.Count(')')) return "Opening/closing parenthesis mismatch";

        try
        {
            Parse(exp);
        }
        catch (System.Exception error)
        {
            return error.Message;
        }

        return null;
    }
}
