using System;
using System.Data;

namespace Jalvinor.TRM.Calc
{
	/// <summary>
	/// Evaluates an arithmetic formula such as "(1.5*2)+1" (decimal point, + - * / % and brackets).
	/// </summary>
	public class mcCalc
	{
		public double evaluate(string sFormula)
		{
			using (DataTable table = new DataTable())
			{
				return Convert.ToDouble(table.Compute(sFormula, string.Empty), System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
