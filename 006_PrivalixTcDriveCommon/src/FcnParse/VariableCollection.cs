/*
 * Keeps one list of variable definitions per Guid in a static registry that creates entries on
 * demand. Evaluation walks the list in order and builds a name-to-value dictionary, so each
 * definition can use variables defined before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class VariableCollection
    {
        /// <summary>
        /// The reference can't be swapped from outside, but the list itself can be edited freely.
        /// </summary>
        public IList<VariableModel> Variables { get; private set; } = new List<VariableModel>();

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private VariableCollection()
        {

        }

        /// <summary>
        /// Each value is evaluated against the variables found so far: [a = 2, b = a * 3] gives {a:
        /// 2, b: 6}. For a repeated name the first definition wins, and later ones are never
        /// evaluated.
        /// </summary>
        public Dictionary<string, double> GetVariablesEvaluated()
        {
            Dictionary<string, double> variableDict = new Dictionary<string, double>();
            foreach(var v in Variables)
            {
                if(!variableDict.ContainsKey(v.Name))
                {
                    var val = v.Value.Evaluate(variableDict);
                    variableDict.Add(v.Name, val);
                }
            }

            return variableDict;
        }

        public List<string> GetVariableNames()
        {
            return Variables.Select(x => x.Name).ToList();
        }

        /// <summary>
        /// Static, so every caller shares it; entries stay until RemoveInstance is called.
        /// </summary>
        static Dictionary<Guid, VariableCollection> InstanceStorage = new Dictionary<Guid, VariableCollection>();

        /// <summary>
        /// An unknown Guid gets a new empty collection, which is stored and returned on later
        /// calls.
        /// </summary>
        public static VariableCollection GetInstance(Guid guid)
        {
            VariableCollection t;
            if (!InstanceStorage.TryGetValue(guid, out t))
                InstanceStorage.Add(guid, t = new VariableCollection());

            return t;
        }

        /// <summary>
        /// An unknown Guid is ignored; after removal, GetInstance with the same Guid returns a new,
        /// empty collection.
        /// </summary>
        public static void RemoveInstance(Guid guid)
        {
            if(InstanceStorage.ContainsKey(guid))
            {
                InstanceStorage.Remove(guid);
            }
        }
    }
}
