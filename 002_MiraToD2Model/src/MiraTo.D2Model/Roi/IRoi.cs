namespace MiraTo.D2Model.Roi
{
	/// <summary>
	/// Region of interest on a 2D image.
	/// </summary>
	public interface IRoi
	{
	}
}
