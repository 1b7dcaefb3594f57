/*
 * Event handler signature for model data changes, carrying D3ViewerModelDataChangedEventArgs.
 */
namespace MiraTo.D3Viewer.Core
{
    public delegate void D3ViewerModelDataChangedEventHandler(object sender, D3ViewerModelDataChangedEventArgs e);
}
