using System;
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>
    /// An amount of one reagent kind: held by a profile, granted as spoils or by salvage, or paid.
    /// </summary>
    public class Reagent
    {
        public ReagentType ReagentType { get; set; }

        public int Quantity { get; set; }

        internal static List<Reagent> ListFromWire(object value)
        {
            List<Reagent> list = new List<Reagent>();
            foreach (Dictionary<string, object> d in Wire.DictList(value))
            {
                Reagent r = new Reagent();
                r.ReagentType = (ReagentType)Enum.Parse(typeof(ReagentType), Wire.GetString(d, "ReagentType"));
                r.Quantity = Wire.GetInt(d, "Quantity");
                list.Add(r);
            }
            return list;
        }
    }
}
