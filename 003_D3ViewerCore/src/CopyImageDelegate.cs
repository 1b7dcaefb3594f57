/// <summary>
/// Callback that receives the texture, brightness and height images to copy.
/// </summary>
internal delegate void CopyImageDelegate(MiraTo.D3Viewer.Core.Dib dibTexture, MiraTo.D3Viewer.Core.Dib dibBrightness, MiraTo.D3Viewer.Core.Dib dibHeight);
