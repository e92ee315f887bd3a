// Stand-in for the late binding of the engine's old script languages (Boo.Lang, Boo.Lang.Runtime),
// written from what the scripts call: operators on boxed values, truth, unboxing, members by name.
using System;
using System.Linq;
using System.Reflection;

namespace Boo.Lang
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DuckTypedAttribute : Attribute { }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;

        static bool IsNumber(object o) { return o is int || o is float || o is double || o is long || o is short || o is byte || o is uint; }

        // Arithmetic and comparisons of boxed numbers in the wider type; otherwise the operator
        // method of the operands' type.
        public static object InvokeBinaryOperator(string operatorName, object lhs, object rhs)
        {
            if (IsNumber(lhs) && IsNumber(rhs))
            {
                if (lhs is double || rhs is double) return Numeric(operatorName, Convert.ToDouble(lhs), Convert.ToDouble(rhs), r => r);
                if (lhs is float || rhs is float) return Numeric(operatorName, Convert.ToSingle(lhs), Convert.ToSingle(rhs), r => (float)r);
                if (lhs is long || rhs is long) return Numeric(operatorName, Convert.ToInt64(lhs), Convert.ToInt64(rhs), r => (long)r);
                int a = Convert.ToInt32(lhs), b = Convert.ToInt32(rhs);
                switch (operatorName)
                {
                    case "op_Division": return a / b;
                    case "op_Modulus": return a % b;
                    default: return Numeric(operatorName, a, b, r => (int)r);
                }
            }
            foreach (Type t in new[] { lhs?.GetType(), rhs?.GetType() })
            {
                if (t == null) continue;
                MethodInfo m = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.Name == operatorName && Fits(x, lhs, rhs));
                if (m != null) return m.Invoke(null, new[] { Coerce(lhs, m.GetParameters()[0].ParameterType), Coerce(rhs, m.GetParameters()[1].ParameterType) });
            }
            throw new InvalidOperationException(operatorName + " is not applicable to " + lhs?.GetType() + " and " + rhs?.GetType());
        }

        static bool Fits(MethodInfo m, params object[] args)
        {
            ParameterInfo[] p = m.GetParameters();
            if (p.Length != args.Length) return false;
            for (int i = 0; i < p.Length; i++)
                if (!(args[i] == null ? !p[i].ParameterType.IsValueType : p[i].ParameterType.IsInstanceOfType(args[i]) || IsNumber(args[i]) && p[i].ParameterType.IsPrimitive)) return false;
            return true;
        }

        static object Numeric(string op, double a, double b, Func<double, object> box)
        {
            switch (op)
            {
                case "op_Addition": return box(a + b);
                case "op_Subtraction": return box(a - b);
                case "op_Multiply": return box(a * b);
                case "op_Division": return box(a / b);
                case "op_Modulus": return box(a % b);
                case "op_LessThan": return a < b;
                case "op_LessThanOrEqual": return a <= b;
                case "op_GreaterThan": return a > b;
                case "op_GreaterThanOrEqual": return a >= b;
                case "op_Equality": return a == b;
                case "op_Inequality": return a != b;
            }
            throw new InvalidOperationException(op);
        }

        public static object InvokeUnaryOperator(string operatorName, object operand)
        {
            if (operatorName == "op_UnaryNegation" && IsNumber(operand))
            {
                if (operand is double d) return -d;
                if (operand is float f) return -f;
                if (operand is long l) return -l;
                return -Convert.ToInt32(operand);
            }
            MethodInfo m = operand.GetType().GetMethod(operatorName, BindingFlags.Public | BindingFlags.Static);
            return m.Invoke(null, new[] { operand });
        }

        public static bool ToBool(object value)
        {
            if (value == null) return false;
            if (value is bool b) return b;
            if (value is UnityEngine.Object o) return o;
            if (IsNumber(value)) return Convert.ToDouble(value) != 0;
            return true;
        }

        public static float UnboxSingle(object value) { return Convert.ToSingle(value); }

        // Null-aware: a destroyed engine object equals null.
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (lhs is UnityEngine.Object || rhs is UnityEngine.Object)
                return (lhs == null || lhs is UnityEngine.Object) && (rhs == null || rhs is UnityEngine.Object) && (UnityEngine.Object)lhs == (UnityEngine.Object)rhs;
            if (lhs == null || rhs == null) return lhs == null && rhs == null;
            if (IsNumber(lhs) && IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
            return lhs.Equals(rhs);
        }

        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            if (IsNumber(value) && toType.IsPrimitive) return Convert.ChangeType(value, toType);
            throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType);
        }

        public static object SetProperty(object target, string name, object value)
        {
            Type t = target.GetType();
            PropertyInfo p = t.GetProperty(name, Members);
            if (p != null) p.SetValue(target, Coerce(value, p.PropertyType));
            else
            {
                FieldInfo f = t.GetField(name, Members) ?? throw new MissingMemberException(t.Name, name);
                f.SetValue(target, Coerce(value, f.FieldType));
            }
            return value;
        }

        public static object GetProperty(object target, string name)
        {
            if (target == null) throw new NullReferenceException("Object reference not set to an instance of an object: ." + name);
            Type t = target.GetType();
            PropertyInfo p = t.GetProperty(name, Members);
            if (p != null) return p.GetValue(target);
            FieldInfo f = t.GetField(name, Members) ?? throw new MissingMemberException(t.Name, name);
            return f.GetValue(target);
        }

        // Calls the instance method that fits the arguments; a Type as target calls a static one.
        public static object Invoke(object target, string name, object[] args)
        {
            Type t = target as Type ?? target.GetType();
            BindingFlags flags = target is Type ? BindingFlags.Public | BindingFlags.Static : Members;
            // Among the methods that fit, the one whose parameter types the arguments match exactly.
            MethodInfo m = t.GetMethods(flags).Where(x => x.Name == name && Fits(x, args))
                .OrderByDescending(x => x.GetParameters().Where((p, i) => args[i]?.GetType() == p.ParameterType).Count()).FirstOrDefault()
                ?? throw new MissingMethodException(t.Name, name);
            ParameterInfo[] ps = m.GetParameters();
            return m.Invoke(target is Type ? null : target, args.Select((a, i) => Coerce(a, ps[i].ParameterType)).ToArray());
        }
    }
}
