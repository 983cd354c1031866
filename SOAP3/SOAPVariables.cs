/*
 * Holds two small data records: a column description whose length becomes MAX above 8000, and a
 * user variable with an ID, a value and a practice-wide flag.
 */
using System;
using System.Data.SqlClient;
using DataReaderClass;

namespace SOAP3
{
    /// <summary>
    /// Length is kept as text and may hold the word MAX instead of a number: 9000 is stored as MAX,
    /// while 8000 stays 8000.
    /// </summary>
    class ColumnType
    {
        public string Name = string.Empty;
        public string Type = string.Empty;
        public string Length = string.Empty;

        public ColumnType(string sName,string sType,string sLength)
        {
            Name = sName;
            Type = sType;

            // Lengths above 8000 become MAX because SQL Server character columns allow at most
            // 8000 fixed. A non-numeric sLength throws a FormatException here.
            if(Convert.ToInt32(sLength)>8000)
            {
                Length = "MAX";
            }
            else
            {
                Length = sLength;
            }
        }
    }

    
    public class UserVariable
    {
        public string ID { get; set; }
        public string Value { get; set; }
        public bool PracticeWide { get; set; }
        public UserVariable(string sID, string sValue, bool bPracticeWide)
        {
            ID = sID;
            Value = sValue;
            PracticeWide = bPracticeWide;
        }
    }
}
