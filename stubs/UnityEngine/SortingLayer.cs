// Stand-in for Unity's UnityEngine.SortingLayer: the project's sorting layers are not here, so each name gets
// an id the first time it is asked for ("Default" is 0) and keeps it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int> { { "Default", 0 } };

        public static int NameToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _ids.Count;
                _ids[name] = id;
            }
            return id;
        }
    }
}
