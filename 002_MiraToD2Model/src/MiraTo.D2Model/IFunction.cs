/*
 * Contract for a cloneable function that maps one double input to one double output through Calc.
 */
using System;

namespace MiraTo.D2Model
{
	#region =========================== Documentation ===========================
	#endregion =========================================================================
	public interface IFunction : ICloneable
	{
		double Calc(double x);
	}
}
