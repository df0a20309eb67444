using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Tests
{
    /// <summary>
    /// A hero for the rules that only ask a hero for values: each property answers what the test
    /// set under its name (a setter call stores it), each method what the test set under its name,
    /// else its type's default.
    /// </summary>
    public class FakeHero : DispatchProxy
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly Dictionary<string, Func<object[], object>> Calls = new Dictionary<string, Func<object[], object>>();

        public static IHeroControllable Create(out FakeHero fake)
        {
            IHeroControllable hero = Create<IHeroControllable, FakeHero>();
            fake = (FakeHero)(object)hero;
            return hero;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string name = method.Name.StartsWith("get_") || method.Name.StartsWith("set_") ? method.Name.Substring(4) : method.Name;
            if (method.Name.StartsWith("set_"))
            {
                Values[name] = args[0];
                return null;
            }
            object value;
            if (Values.TryGetValue(name, out value))
                return value;
            Func<object[], object> call;
            if (Calls.TryGetValue(name, out call))
                return call(args);
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
