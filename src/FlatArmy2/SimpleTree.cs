/*
 * A string-keyed tree in which every node can also hold a text value.
 */
using System.Collections.Generic;

namespace DalriVex.FlatArmy2
{
    public class SimpleTree : Dictionary<string, SimpleTree>
    {
        public string Value { get; set; }
    }
}
