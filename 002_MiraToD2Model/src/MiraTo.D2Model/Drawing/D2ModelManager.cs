/*
 * Keeps an ordered list of shapes and draws the enabled ones in list order, so later entries paint
 * over earlier ones; a shape added twice is drawn twice.
 */
using System.Collections.Generic;
using System.Collections;
using System.Drawing;

namespace MiraTo.D2Model.Drawing
{
	public class D2ModelManager
	{
		private ArrayList models = new ArrayList();

		public D2ModelManager()
		{
		}

		public void Add(ID2Model _model)
		{
			this.models.Add(_model);
		}
		public void Insert(int _index, ID2Model _model)
		{
			this.models.Insert(_index, _model);
		}
		public void Remove(ID2Model _model)
		{
			this.models.Remove(_model);
		}
		public void Clear()
		{
			this.models.Clear();
		}
		public void Draw(Graphics g, Rectangle clipRect)
		{
			foreach (ID2Model model in this.models)
			{
				if (model.Enabled)
				{
					model.Draw(g, clipRect);
				}
			}
		}
	}
}
