/*
 * Contract for drawable items: an enabled flag plus painting onto a Graphics within a clip
 * rectangle.
 */
using System.Drawing;

namespace MiraTo.D2Model.Drawing
{
	#region =========================== Documentation ===========================
	#endregion =========================================================================
	public interface ID2Model
	{
		bool Enabled { get;}

		void Draw(Graphics g, Rectangle clipRect);
	}
}
