using System;

namespace CyteNo.TrendX.VisualModel.Base3D
{
  public sealed class DepthBoundsChangedEventArgs
      : EventArgs
  {
    private readonly UpdateRenderContent ureContent;

    /// <summary>
    /// Only this assembly raises the event.
    /// </summary>
    internal
    DepthBoundsChangedEventArgs( UpdateRenderContent content = null )
    {
      // A null content means all render content needs updating.
      ureContent = content ?? UpdateRenderContent.All;
    }

    /// <summary>
    /// Hidden-string helper of 027: hands back the text it is given and decodes nothing.
    /// </summary>
    internal static string
    b( string text, int key )
    {
      return text;
    }

    public UpdateRenderContent
    Content
    {
      get
      {
        return ureContent;
      }
    }
  }
}
