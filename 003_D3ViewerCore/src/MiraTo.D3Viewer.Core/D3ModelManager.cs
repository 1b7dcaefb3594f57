/*
 * Keeps an ordered list of ID3Model objects, in which index 0 counts as the front, and renders or
 * disposes them as a group.
 */
namespace MiraTo.D3Viewer.Core {
    using System;
    using System.Collections;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using MiraTo.D2Model.Roi;

    public class D3ModelManager : ID3ModelManager {
        private ArrayList m_models;

        public D3ModelManager() {
            this.m_models = new ArrayList();
        }

        public virtual void Add(MiraTo.D3Viewer.Core.D3Model.ID3Model model) {
            // Duplicates are allowed. Remove and BringToFront act only on the first occurrence,
            // and Remove ignores a model that isn't in the list.
            this.m_models.Add(model);
        }

        public virtual void Insert(int index, MiraTo.D3Viewer.Core.D3Model.ID3Model model) {
            this.m_models.Insert(index, model);
        }

        public virtual void Remove(MiraTo.D3Viewer.Core.D3Model.ID3Model model) {
            this.m_models.Remove(model);
        }

        public virtual void BringToFront(MiraTo.D3Viewer.Core.D3Model.ID3Model model) {
            // Moving a model to index 0 also makes it render first in Render. A model that isn't
            // in the list is not added.
            if (this.m_models.Contains(model)) {
                this.m_models.Remove(model);
                this.m_models.Insert(0, model);
            }
        }

        internal void Clear() {
            for (int i = 0; i < this.m_models.Count; i++) {
                ((MiraTo.D3Viewer.Core.D3Model.ID3Model) this.m_models[i]).Dispose();
            }
            this.m_models.Clear();
        }

        internal void Render() {
            // Disabled models are skipped. An exception from one model is logged to the console,
            // so the rest still render.
            for (int i = 0; i < this.m_models.Count; i++) {
                MiraTo.D3Viewer.Core.D3Model.ID3Model model = (MiraTo.D3Viewer.Core.D3Model.ID3Model) this.m_models[i];
                if (model.Enabled) {
                    try {
                        model.Render();
                    }
                    catch (Exception exception) {
                        Console.WriteLine(exception);
                    }
                }
            }
        }
    }
}
