/*
 * Generic containers for a list of named groups, where each group has its own list of items of a
 * class type with a parameterless constructor.
 */
using System.Collections.Generic;

namespace ELDALIA.CYTARIX.Batch.Data.Models
{
    namespace ResultGroupings
    {
        public class GroupedResults<T> where T : class, new()
        {
            public List<GroupedResult<T>> Groups { get; set; }
        }

        public class GroupedResult<T> where T : class, new()
        {
            public string GroupName { get; set; }
            public List<T> Items { get; set; }
        }
    }
}
