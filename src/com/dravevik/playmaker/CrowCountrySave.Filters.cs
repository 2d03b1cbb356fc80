using System.Collections.Generic;
using HutongGames.PlayMaker;

namespace com.dravevik.playmaker
{
    public partial class CrowCountrySave
    {
        /// <summary>
        /// For each loaded variable the filter includes (all of them when there is no filter), sets
        /// the value of the live global of the same type and name. The live variable objects stay
        /// in place; loaded names with no live global are skipped.
        /// </summary>
        private static void ApplyVarsWithFilter<T>(T[] source, FsmVariables globals, PMGlobalVarFilter filter = null) where T : NamedVariable
        {
            if (source == null || globals == null)
            {
                return;
            }

            NamedVariable[] live = globals.GetAllNamedVariables();
            for (int i = 0; i < source.Length; i++)
            {
                T loaded = source[i];
                if (loaded == null || (filter != null && !filter.IsIncluded(loaded.Name)))
                {
                    continue;
                }
                for (int j = 0; j < live.Length; j++)
                {
                    if (live[j] is T && live[j].Name == loaded.Name)
                    {
                        live[j].RawValue = loaded.RawValue;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The variables the filter includes (all of them when there is no filter), in their order,
        /// as a new array. The variable objects themselves are shared, not cloned.
        /// </summary>
        private static T[] CopyVarsWithFilter<T>(T[] vars, PMGlobalVarFilter filter = null) where T : NamedVariable
        {
            List<T> result = new List<T>();
            if (vars != null)
            {
                for (int i = 0; i < vars.Length; i++)
                {
                    if (vars[i] != null && (filter == null || filter.IsIncluded(vars[i].Name)))
                    {
                        result.Add(vars[i]);
                    }
                }
            }
            return result.ToArray();
        }
    }
}
