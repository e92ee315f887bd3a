// Stand-in for the runtime of the engine's old script language (UnityScript.Lang): members by
// name, enumeration, and the write-back of changed value-type members.
using System.Collections;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
    public static class UnityRuntimeServices
    {
        public static object Invoke(object target, string name, object[] args, System.Type scriptBaseType) { return RuntimeServices.Invoke(target, name, args); }
        public static object GetProperty(object target, string name) { return RuntimeServices.GetProperty(target, name); }
        public static IEnumerator GetEnumerator(object obj) { return obj == null ? new object[0].GetEnumerator() : ((IEnumerable)obj).GetEnumerator(); }
        // Written-back loop items: the scripts here never change them, so there is nothing to copy.
        public static void Update(IEnumerator e, object newValue) { }

        public abstract class ValueTypeChange
        {
            public readonly object Target;
            public readonly object Value;
            protected ValueTypeChange(object target, object value) { Target = target; Value = value; }
            public abstract void Propagate();
        }

        public class MemberValueTypeChange : ValueTypeChange
        {
            public readonly string Member;
            public MemberValueTypeChange(object target, string member, object value) : base(target, value) { Member = member; }
            public override void Propagate() { if (Value != null && Value.GetType().IsValueType) RuntimeServices.SetProperty(Target, Member, Value); }
        }

        public static void PropagateValueTypeChanges(ValueTypeChange[] changes)
        {
            foreach (ValueTypeChange c in changes) c.Propagate();
        }
    }

    public static class Extensions
    {
        public static int get_length(System.Array a) { return a.Length; }
    }
}
