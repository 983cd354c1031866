using System.Drawing;
using Jalvinor.CF.TestData;
using Jalvinor.TRM.TRMPreview.Properties;

namespace Jalvinor.TRM.RulesSelection
{
	public static class RulesSelection
	{
		/// <summary>The mark shown for a rule result: a check, a caution sign or a cross; none for other states.</summary>
		public static Image GetImage(ThresholdStates state)
		{
			switch (state)
			{
				case ThresholdStates.Pass:
					return Resources.EICheck;
				case ThresholdStates.Marginal:
				case ThresholdStates.Warning:
					return Resources.EICaution;
				case ThresholdStates.Fail:
					return Resources.EIX;
				default:
					return null;
			}
		}
	}
}
