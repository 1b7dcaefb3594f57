/*
 * Contract for the 3D renderer: Setup and SetSize size the drawing surface, Render draws a
 * ModelView along with the front and back model managers, and SwapBuffers presents the result.
 * ModelToD3 and D3ToModel convert between integer model points and scene points, while
 * GetD3Position and GetD2Position map between screen points and the scene. EnableStrictColorLight
 * marshals its flag as one byte.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using MiraTo.D2Model.Roi;

namespace MiraTo.D3Viewer.Core
{
    public interface IRenderer : System.IDisposable
    {
        ModelView CurrentModelView
        {
            get;
        }
        ID3ModelManager FrontModels
        {
            get;
        }
        ID3ModelManager BackModels
        {
            get;
        }
        Size Size
        {
            get;
        }
        void Setup(Size size);
        void SetSize(Size size);
        void Render(ModelView modelView);
        void SwapBuffers();
        void SetVertex(Point3D point);
        void SetMaterialColor(Color color);
        void SelectTexture(RenderingTextureType type);
        void SetTexturePoint(Point point);
        Point3D ModelToD3(Point3 model);
        Point3 D3ToModel(Point3D d3);
        Point3D GetD3Position(Point point);
        Point GetD2Position(Point3D point);
        void EnableStrictColorLight([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value);
        Rectangle GetClippingBounds();
        void SetTexturePlugin(ITexturePlugin plugin);
        double GetShapeLength();
    }
}
