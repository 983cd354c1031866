/*
 * Builds SQL text for SELECT, INSERT and UPDATE statements on a named table by joining column
 * names and values. Each column passes through the class's encryption helpers (CheckEncryption,
 * CheckInsertDecryption, CheckDecryption), which may rewrite the column or value. A "*" column
 * list is expanded from lTableFields, and INSERT looks up each column's type in lTableFieldLengths
 * to decide on quoting. The methods only return strings; running them is left to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace SOAP3
{
	public partial class SOAPData
	{

        #region User Variables

        #endregion

        /// <summary>
        /// A "*" list expands to the table's known fields, so lTableFields must already hold sTable
        /// or the indexer throws. Any column for which CheckEncryption returns an empty string is
        /// left out.
        /// </summary>
        public string BuildSelectString(string sColumns, string sTable)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            if (sColumns == "*")
            {
                for (int j = 0; j < lTableFields[sTable].Count; j++)
                {
                    string sCol = CheckEncryption(lTableFields[sTable][j].Trim(), sTable);
                    if (sCol.Length > 0)
                    {
                        // A comma is added only once something follows "SELECT ", so dropped
                        // columns leave no stray separator; for example "A, B" on table T gives
                        // "SELECT A, B FROM T".
                        if (query.Length > "SELECT ".Length)
                            query.Append(", ");
                        query.Append(sCol);
                    }
                }
            }
            else
            {
                List<string> cols = new List<string>(sColumns.Split(",".ToCharArray()));
                for (int j = 0; j < cols.Count; j++)
                {
                    string sCol = CheckEncryption(cols[j].Trim(), sTable);
                    if (sCol.Length > 0)
                    {
                        if (query.Length > "SELECT ".Length)
                            query.Append(", ");
                        query.Append(sCol); 
                    }
                }
            }
            query.Append(" FROM " + sTable);
            return query.ToString();
        }

        /// <summary>
        /// Works like BuildSelectString except that no column is dropped: an empty result from
        /// CheckEncryption is still appended, comma included.
        /// </summary>
        internal string BuildImageSelectString(string sColumns, string sTable)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT ");
            if (sColumns == "*")
            {
                for (int j = 0; j < lTableFields[sTable].Count; j++)
                {
                    if (query.Length > "SELECT ".Length)
                        query.Append(", ");
                    query.Append(CheckEncryption(lTableFields[sTable][j].Trim(), sTable));
                }
            }
            else
            {
                List<string> cols = new List<string>(sColumns.Split(",".ToCharArray()));
                for (int j = 0; j < cols.Count; j++)
                {
                    if (query.Length > "SELECT ".Length)
                        query.Append(", ");
                    query.Append(CheckEncryption(cols[j].Trim(), sTable));
                }
            }
            query.Append(" FROM " + sTable);
            return query.ToString();
        }

        /// <summary>
        /// Produces "INSERT INTO T (c1, c2) VALUES (v1, v2)", with columns and values in the
        /// dictionary's key order.
        /// </summary>
        public string BuildInsertString(Dictionary<string, string> dColumns, string sTable)
        {
            StringBuilder cols = new StringBuilder();
            StringBuilder vals = new StringBuilder();

            cols.Append("INSERT INTO ");
            cols.Append(sTable + " (");
            vals.Append(") VALUES (");

            bool first = true;
            foreach (string sKey in dColumns.Keys)
            {
                // Type lookup key, e.g. column "Name" in table "Providers" gives
                // "+Name|Providers+"; a column missing from lTableFieldLengths makes the indexer
                // throw.
                string sSearch = "+" + sKey.Trim() + "|" + sTable.Trim() + "+";
                ColumnType ct = lTableFieldLengths[sSearch];

                if (!first)
                {
                    cols.Append(", ");
                    vals.Append(", ");
                }
                // A datetime column that EncryptData flags is written under a prefixed name, so
                // "StartDate" becomes "EncryptedStartDate".
                if (ct.Type == "datetime" && EncryptData(sKey + "|" + sTable))
                    cols.Append("Encrypted");
                cols.Append(sKey);
                // A value of exactly two single quotes is taken as an empty string literal and is
                // appended without further quoting.
                if (dColumns[sKey] == "''")
                {
                    vals.Append(dColumns[sKey]);
                }
                else
                {
                    string sVal = CheckInsertDecryption(sKey, sTable, dColumns[sKey]);
                    // A non-empty helper result that differs from the raw value replaces it as is,
                    // with no quoting added.
                    if (sVal.Length > 0 && sVal != dColumns[sKey])
                    {
                        vals.Append(sVal);
                    }
                    else
                    {
                        // varchar, datetime, bit and text values are wrapped in single quotes; int
                        // and money are written bare, with an empty value becoming null; other
                        // types are written as given. Example: int "" gives null, varchar "Smith"
                        // gives 'Smith'.
                        if (ct.Type == "varchar" || ct.Type == "datetime" || ct.Type == "bit" || ct.Type == "text")
                            vals.Append("'");
                        if (ct.Type == "int" || ct.Type == "money")
                        {
                            if (dColumns[sKey].Length == 0)
                                vals.Append("null");
                            else
                                vals.Append(dColumns[sKey]);
                        }
                        else
                            vals.Append(dColumns[sKey]);

                        if (ct.Type == "varchar" || ct.Type == "datetime" || ct.Type == "bit" || ct.Type == "text")
                            vals.Append("'");
                    }
                }
                first = false;
            }

            return cols.ToString() + vals.ToString() + ")";
        }

        #region Update Row
        /// <summary>
        /// Produces "UPDATE T SET ..." with no WHERE clause, so the caller must append any
        /// condition; each comma-separated assignment is whatever CheckDecryption returns for its
        /// key and value.
        /// </summary>
        internal string BuildUpdateString(Dictionary<string, string> dColumns, string sTable)
        {
            StringBuilder query = new StringBuilder();

            query.Append("UPDATE ");
            query.Append(sTable);
            query.Append(" SET ");

            // columns
            bool first = true;
            foreach (string sKey in dColumns.Keys)
            {
                if (!first)
                    query.Append(", ");
                first = false;

                string sQ = CheckDecryption(sKey, sTable, dColumns[sKey]);
                query.Append(sQ);
            }

            return query.ToString();
        }
        #endregion
	}
}
