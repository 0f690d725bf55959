using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

/// <summary>
/// A shape of an ArenaX 3D file: a mesh, lines or an animated model made from an element of the section.
/// </summary>
internal abstract class ModelPart : ModelItem
{
	/// <summary>Gets or sets whether the element is shown (its layer is visible).</summary>
	public bool IsVisible { get; set; }

	/// <summary>Gets or sets whether the element is selected.</summary>
	public bool IsSelected { get; set; }

	/// <summary>Gets or sets how the shape is drawn (translucent, opaque, a surface).</summary>
	public OptionFlags Kind { get; set; }

	/// <summary>Gets or sets the element's layer.</summary>
	public uint LayerId { get; set; }

	/// <summary>The meshes of the shape, in the order they are written.</summary>
	public virtual IEnumerable<FaceSet> MorphChildren()
	{
		return Enumerable.Empty<FaceSet>();
	}

	/// <summary>The lines of the shape.</summary>
	public virtual IEnumerable<LineObject> MorphLines()
	{
		return Enumerable.Empty<LineObject>();
	}

	/// <summary>The materials of the shape, one for each mesh, in the meshes' order.</summary>
	public virtual IEnumerable<ExportItem> MorphChildrenTree()
	{
		return Enumerable.Empty<ExportItem>();
	}

	/// <summary>The keys of the model's images that the shape's materials show.</summary>
	public IEnumerable<uint> MorphKeys()
	{
		return this.MorphChildrenTree().Where(item => item != null).Select(item => item.GetImageKey()).Where(key => key.HasValue).Select(key => key.Value);
	}

	/// <summary>An image that the shape shows and the model's image map does not hold; null when there is none.</summary>
	public virtual BitmapSource GetImageBackTexture()
	{
		return null;
	}
}
