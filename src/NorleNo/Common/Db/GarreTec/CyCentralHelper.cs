/*
 * Builds the context chain that the name and GUID helpers search; here it holds only the given
 * context.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec
{
    internal static class CyCentralHelper
    {
        public static IEnumerable<T> GetContextChain<T>(T context)
            where T : ICyHdlNameProvider
        {
            var chain = new List<T>();
            chain.Add(context);
            return chain;
        }
    }
}
