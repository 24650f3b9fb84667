/*
 * Generic base that holds a public list of data rows; subclasses add lookups over it.
 */
using System.Collections.Generic;

namespace ChaseGame
{
    public class MasterModel<T>
    {
        public List<T> param = new List<T>();
    }
}
