/*
 * Abstract base for renderable 3D models: instances start enabled, Render is left to subclasses
 * and Dispose does nothing.
 */
using MiraTo.D3Viewer.Core;

namespace MiraTo.D3Viewer.Core.D3Model
{
	public abstract class D3ModelBase : ID3Model
	{
		private bool m_enabled;

		public D3ModelBase()
		{
			this.m_enabled = true;
		}
		public virtual void Dispose()
		{
		}
		
		public abstract void Render();
		
		public virtual bool Enabled { get { return this.m_enabled; } set { this.m_enabled = value; } }
	}
}
