/*
 * Event handler signature for changes to the viewer's application data.
 */
namespace MiraTo.D3Viewer.Core
{
    public delegate void D3ViewerApplicationDataChangedEventHandler(object sender, D3ViewerApplicationDataChangedEventArgs e);
}
