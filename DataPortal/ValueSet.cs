using System;

namespace DataPortal
{
    /// <summary>
    /// One row of the ValueSets table: a code of a measure's value set.
    /// </summary>
    public class ValueSet
    {
        public string Description;
        public string Value_Set_OID;
        public string Code;
        public string Code_System_OID;
    }
}
