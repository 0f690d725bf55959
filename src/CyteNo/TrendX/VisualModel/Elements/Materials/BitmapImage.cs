/*
 * Wraps encoded image bytes as a drawable material image. The bytes can come from a raw array, a
 * stream, a file, or a WPF bitmap run through an encoder, and they are saved to XML as Base64
 * text. For each rendering backend a device image is built lazily on the first GetDeviceImageCore
 * call for that draw context and then reused until DisposeResource releases it. The Bits setter
 * swaps the image data inside BeginChange/EndChange and runs DisposeResource, so later draws
 * rebuild from the new bytes. Backup and Restore pass Bits through the same setter.
 */
using System.IO;

using System.Xml;
using System.Xml.Serialization;

using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.Collections.Generic;

using System.ComponentModel;
using Debug = System.Diagnostics.Debug;
using BitmapSource = System.Windows.Media.Imaging.BitmapSource;

using ApplicationException = System.ApplicationException;
using GdiBitmap = System.Drawing.Bitmap;
using GdiGraphicsUnit = System.Drawing.GraphicsUnit;
using CyteNo.TrendX.VisualModel.Devices;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Framework;
namespace CyteNo.TrendX.VisualModel.Elements.Materials {
public sealed class BitmapImage : Image {

	/// <summary>
	/// Create with name and image data
	/// </summary>
	private BitmapImage(string name, BitmapImageData data) : base(name) {
		this.imageData = data;
	}

	/// <summary>
	/// Both public constructors start from BitmapImageData built from a null byte array, so what
	/// Bits, Source and SourceSize return for an empty image is decided by BitmapImageData.
	/// </summary>
	public BitmapImage(string name) : this(name, new BitmapImageData((byte[])null)) {}

	public BitmapImage() : this(null, new BitmapImageData((byte[])null)) {}

	/// <summary>
	/// Unlike the stream and file factories, this one catches nothing, so any exception from
	/// BitmapImageData reaches the caller unchanged.
	/// </summary>
	public static BitmapImage CreateFromBits(string name, byte[] bits) {
		BitmapImageData data = new BitmapImageData(bits);
		return new BitmapImage(name, data);
	}

	public static BitmapImage CreateFromStream(string name, Stream stream) {
		try {
			BitmapImageData data = BitmapImageData.CreateFromStream(stream);
			return new BitmapImage(name, data);
		} catch (Exception ex) {
			// Any failure while reading is replaced by an ApplicationException that carries only
			// the resource message; the caught exception is not attached as the inner exception.
			throw new ApplicationException(Properties.Resources.FailedToRead);
		}
	}

	public static BitmapImage CreateFromFile(string name, string path) {
		try {
			BitmapImageData data = BitmapImageData.CreateFromFile(path);
			return new BitmapImage(name, data);
		} catch (Exception ex) {
			string message = Properties.Resources.FailedToRead;
			// The file path goes after a newline so the message names the file that could not be
			// read.
			message += '\n' + path;
			throw new ApplicationException(message);
		}
	}

	/// <summary>
	/// The caller's encoder gets a frame for the bitmap only while it saves. Its format decides the
	/// stored bytes, so a PngBitmapEncoder yields PNG bytes.
	/// </summary>
	public static BitmapImage CreateFromBitmap(string name, BitmapSource bitmap, BitmapEncoder encoder) {
		BitmapFrame frame = BitmapFrame.Create(bitmap);
		encoder.Frames.Add(frame);
		try {
			using (MemoryStream ms = new MemoryStream()) {
				encoder.Save(ms);
				BitmapImageData data = new BitmapImageData(ms.ToArray());
				return new BitmapImage(name, data);
			}
		} finally {
			// Runs in finally, so the encoder loses the added frame even if Save throws. An
			// encoder passed in with zero frames goes back to zero and can be reused.
			encoder.Frames.Remove(frame);
		}
	}

#pragma warning disable 0618
	[Obsolete]
	[EditorBrowsable(EditorBrowsableState.Never)]
	private void LoadCore(Stream stream, string path) {
		try {
			this.imageData = BitmapImageData.CreateFromStream(stream);
		} catch (Exception ex) {
			string message = Properties.Resources.FailedToRead;
			if (path != null) {
				message += '\n' + path;
			}
			throw new ApplicationException(message);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("CreateFromStream")]
	public BitmapImage(string name, Stream stream) : base(name) {
		this.LoadCore(stream, null);
	}

	[Obsolete("CreateFromFile")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public BitmapImage(string name, string path) : base(name) {
		// The file is opened read-only with FileShare.Read and closed as soon as LoadCore returns,
		// so everything CreateFromStream needs must be read from the stream before it returns.
		using (FileStream fs = new FileStream(path, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read)) {
			this.LoadCore(fs, path);
		}
	}

	[Obsolete("CreateFromBitmap")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public BitmapImage(string name, BitmapSource bitmap, BitmapEncoder encoder) : base(name) {
		BitmapFrame frame = BitmapFrame.Create(bitmap);
		encoder.Frames.Add(frame);
		try {
			using (MemoryStream ms = new MemoryStream()) {
				encoder.Save(ms);
				this.imageData = new BitmapImageData(ms.ToArray());
			}
		} finally {
			encoder.Frames.Remove(frame);
		}
	}

#pragma warning restore 0618

	/// <summary>
	/// The whole field is replaced whenever the bytes change; every device-image cache below is
	/// built from the data held here.
	/// </summary>
	private BitmapImageData imageData;

	public byte[] Bits {
		get { return this.imageData.Bits; }
		// The new data is built between BeginChange and EndChange. DisposeResource and EndChange
		// sit in finally, so the caches are released and the change is closed even if building the
		// data throws.
		set {
			this.BeginChange(Properties.Resources.Change);
			try {
				this.imageData = new BitmapImageData(value);
			} finally {
				this.DisposeResource(null);
				this.EndChange();
			}
		}
	}

	/// <summary>
	/// Only the image data and Name are copied. The clone starts with empty device-image caches and
	/// builds its own on its first draw.
	/// </summary>
	public override Image Clone() {
		BitmapImageData data = (BitmapImageData)this.imageData.Clone();
		return new BitmapImage(this.Name, data);
	}

	public override bool ContentsEquals(Image obj) {
		BitmapImage a = obj as BitmapImage;
		if (a != null) {
			// Equal means the same Name and the same bytes. The reference test catches the same
			// array at once. Otherwise the arrays must match in length and every byte, so two
			// distinct arrays {1,2,3} compare equal, but equal bytes under different names do not.
			return (this.Name == a.Name)
				&& ((this.Bits == a.Bits) || ((this.Bits.Length == a.Bits.Length) && this.Bits.SequenceEqual(a.Bits)));
		} else {
			return false;
		}
	}

	protected override void SaveCore(DocumentStorer storer, XmlElement element) {
		base.SaveCore(storer, element);

		XmlDocument document = storer.Document;
		XmlElement path = document.CreateElement(Properties.Resources.Bits);
		element.AppendChild(path);
		// The bytes become the Base64 text of a child element named by the Bits resource string;
		// for example {0x01,0x02,0x03} is written as "AQID".
		path.InnerText = Convert.ToBase64String(this.Bits);
	}

	protected override void LoadCore(DocumentLoader loader, XmlElement element) {
		base.LoadCore(loader, element);

		// Bits is cleared first, through the setter, so an element without a Bits child does not
		// leave the bytes held before the load.
		this.Bits = null;

		object Bits = loader.GetAtomizedName(Properties.Resources.Bits);
		foreach (XmlNode node in element.ChildNodes) {
			if (node.NodeType == XmlNodeType.Element) {
				XmlElement childElement = (XmlElement)node;
				object childName = childElement.Name;
				// Both sides are typed object, so == compares references. It matches only if
				// GetAtomizedName returns the same string instance the document's name table gave
				// this element name. If several Bits children exist, the last one wins.
				if (childName == Bits) {
					this.Bits = Convert.FromBase64String(childElement.InnerText);
				}
			}
		}
	}

	/// <summary>
	/// A null id stands for every property; otherwise only the Bits resource name selects this
	/// entry. Bits is appended after whatever the base adds, and Restore must read the entries back
	/// in that same order.
	/// </summary>
	protected override bool Backup(object id, bool reserved, List<object> data) {
		bool result = base.Backup(id, reserved, data);

		string name = id as string;
		if ((id == null) || (name == Properties.Resources.Bits)) {
			data.Add(this.Bits);
			result = true;
		}

		return result;
	}

	protected override bool Restore(object id, bool reserved, object[] data, ref int index) {
		bool result = base.Restore(id, reserved, data, ref index);

		string name = id as string;
		if ((id == null) || (name == Properties.Resources.Bits)) {
			// If the base consumes two entries and advances index from 0 to 2, Bits is read from
			// data[2] and index becomes 3. Restoring goes through the setter, so the device caches
			// are released as well.
			this.Bits = (byte[])data[index++];
			result = true;
		}

		return result;
	}

	protected override void OutputDebugDocument(DebuggeeDocumentator documentator) {
		base.OutputDebugDocument(documentator);
		// The debug document records the byte count of the encoded data, not the pixel size.
		documentator.AddParagraph(Properties.Resources.BitsLength, new object[] {this.Bits.Length});
	}

	/// <summary>
	/// Built from Source and Bits on the first call, wrapped, and Keep'd. Later calls return the
	/// same resource without looking at context or TDeviceImage.
	/// </summary>
	private DeviceImageResource GetDeviceImageDirect3D9<TDeviceImage>(Devices.Direct3D9.ElementDrawContextDirect3D9 context) where TDeviceImage : DeviceImage {
		if (this.bitmapSourceDeviceImageDirect3D9 == null) {
			DeviceImageDirect3D9 bitmapSourceDeviceImage = new DeviceImageDirect3D9(this.Source, this.Bits);
			this.bitmapSourceDeviceImageDirect3D9 = new DeviceImageResource<DeviceImageDirect3D9>(bitmapSourceDeviceImage);
			this.bitmapSourceDeviceImageDirect3D9.Keep();
		}
		return this.bitmapSourceDeviceImageDirect3D9;
	}

	/// <summary>
	/// Unkeep matches the Keep in the getter. Clearing the field makes the next draw build a new
	/// device image.
	/// </summary>
	private void DisposeDeviceImageDirect3D9() {
		if (this.bitmapSourceDeviceImageDirect3D9 != null) {
			this.bitmapSourceDeviceImageDirect3D9.Unkeep();
			this.bitmapSourceDeviceImageDirect3D9 = null;
		}
	}

	private DeviceImageResource GetDeviceImageDirect2D1<TDeviceImage>(Devices.Direct2D1.ElementDrawContextDirect2D1 context) where TDeviceImage : DeviceImage {
		if (this.bitmapSourceDeviceImageDirect2D1 == null) {
			Devices.Direct2D1.DeviceImageDirect2D1 bitmapSourceDeviceImage = new Devices.Direct2D1.DeviceImageDirect2D1(this.Source, this.Bits);
			this.bitmapSourceDeviceImageDirect2D1 = new DeviceImageResource<Devices.Direct2D1.DeviceImageDirect2D1>(bitmapSourceDeviceImage);
			this.bitmapSourceDeviceImageDirect2D1.Keep();
		}
		return this.bitmapSourceDeviceImageDirect2D1;
	}

	private void DisposeDeviceImageDirect2D1() {
		if (this.bitmapSourceDeviceImageDirect2D1 != null) {
			this.bitmapSourceDeviceImageDirect2D1.Unkeep();
			this.bitmapSourceDeviceImageDirect2D1 = null;
		}
	}

	private DeviceImageResource GetDeviceImage3DDirect3D112D(Devices.Direct3D112D.ElementDrawContextDirect3D112D context) {
		if (this.bitmapSourceDeviceImageDirect3D112D == null) {
			Devices.Direct3D112D.DeviceImageDirect3D112D bitmapSourceDeviceImage = new Devices.Direct3D112D.DeviceImageDirect3D112D(this.Source, this.Bits);
			this.bitmapSourceDeviceImageDirect3D112D = new DeviceImageResource<Devices.Direct3D112D.DeviceImageDirect3D112D>(bitmapSourceDeviceImage);
			this.bitmapSourceDeviceImageDirect3D112D.Keep();
		}
		return this.bitmapSourceDeviceImageDirect3D112D;
	}

	private DeviceImageResource GetDeviceImage2DDirect3D112D(Devices.Direct3D112D.ElementDrawContextDirect3D112D context) {
		if (this.bitmapSourceDeviceImage2DDirect3D112D == null) {
			Devices.Direct3D112D.DeviceImageDirect2D1 bitmapSourceDeviceImage = new Devices.Direct3D112D.DeviceImageDirect2D1(this.Source, this.Bits);
			this.bitmapSourceDeviceImage2DDirect3D112D = new DeviceImageResource<Devices.Direct3D112D.DeviceImageDirect2D1>(bitmapSourceDeviceImage);
			this.bitmapSourceDeviceImage2DDirect3D112D.Keep();
		}
		return this.bitmapSourceDeviceImage2DDirect3D112D;
	}

	/// <summary>
	/// This backend keeps two separate caches chosen by TDeviceImage. Any other requested type gets
	/// null, and no cache is created.
	/// </summary>
	private DeviceImageResource GetDeviceImageDirect3D112D<TDeviceImage>(Devices.Direct3D112D.ElementDrawContextDirect3D112D context) where TDeviceImage : DeviceImage {
		if (typeof(TDeviceImage) == typeof(Devices.Direct3D112D.DeviceImageDirect3D112D)) {
			return this.GetDeviceImage3DDirect3D112D(context);
		} else if (typeof(TDeviceImage) == typeof(Devices.Direct3D112D.DeviceImageDirect2D1)) {
			return this.GetDeviceImage2DDirect3D112D(context);
		} else {
			return null;
		}
	}

	/// <summary>
	/// Both caches of this backend are released together, because one render target type covers
	/// both.
	/// </summary>
	private void DisposeDeviceImageDirect3D112D() {
		if (this.bitmapSourceDeviceImageDirect3D112D != null) {
			this.bitmapSourceDeviceImageDirect3D112D.Unkeep();
			this.bitmapSourceDeviceImageDirect3D112D = null;
		}
		if (this.bitmapSourceDeviceImage2DDirect3D112D != null) {
			this.bitmapSourceDeviceImage2DDirect3D112D.Unkeep();
			this.bitmapSourceDeviceImage2DDirect3D112D = null;
		}
	}

	private DeviceImageResource GetDeviceImageDirect3D11<TDeviceImage>(Devices.Direct3D11.ElementDrawContextDirect3D11 context) where TDeviceImage : DeviceImage {
		if (this.bitmapSourceDeviceImageDirect3D11 == null) {
			DeviceImageDirect3D11 bitmapSourceDeviceImage = new DeviceImageDirect3D11(this.Source, this.Bits);
			this.bitmapSourceDeviceImageDirect3D11 = new DeviceImageResource<DeviceImageDirect3D11>(bitmapSourceDeviceImage);
			this.bitmapSourceDeviceImageDirect3D11.Keep();
		}
		return this.bitmapSourceDeviceImageDirect3D11;
	}

	private void DisposeDeviceImageDirect3D11() {
		if (this.bitmapSourceDeviceImageDirect3D11 != null) {
			this.bitmapSourceDeviceImageDirect3D11.Unkeep();
			this.bitmapSourceDeviceImageDirect3D11 = null;
		}
	}

	private DeviceImageResource bitmapSourceDeviceImageDirect3D112D;

	private DeviceImageResource bitmapSourceDeviceImage2DDirect3D112D;

	// Direct3D112Dとは別のっぽ
	private DeviceImageResource bitmapSourceDeviceImageDirect2D1;

	private DeviceImageResource bitmapSourceDeviceImageDirect3D9;

	// Direct3D112Dとは別のっぽ
	private DeviceImageResource bitmapSourceDeviceImageDirect3D11;

	private DeviceImageResource bitmapSourceDeviceImageGdi2D;

	/// <summary>
	/// Gdi2D scales images larger than TextureMaxSize down to a thumbnail and keeps the aspect
	/// ratio. With a limit of 1024, a 4000x2000 source becomes 1024x512, and a 1000x3000 source
	/// becomes about 341x1024.
	/// </summary>
	private DeviceImageResource GetDeviceImageGdi2D<TDeviceImage>(Devices.Gdi2D.ElementDrawContextGdi2D context) where TDeviceImage : DeviceImage {
		bool change = false;
		Vector2 sourceSize = this.SourceSize;
		int maxSize = context.RenderTarget.Quality.TextureMaxSize;
		if (this.bitmapSourceDeviceImageGdi2D == null) {
			// The size check runs only when nothing is cached. Once the resource exists it is
			// returned at once, even if the quality setting changes later.
			if ((sourceSize.X > maxSize) || (sourceSize.Y > maxSize)) {
				change = true;
				if (sourceSize.X >= sourceSize.Y) {
					// The short side is computed before the long side is overwritten, because the
					// formula needs the original long side.
					sourceSize.Y = maxSize * sourceSize.Y / sourceSize.X;
					sourceSize.X = maxSize;
				} else {
					sourceSize.X = maxSize * sourceSize.X / sourceSize.Y;
					sourceSize.Y = maxSize;
				}
			}
		} else {
			return this.bitmapSourceDeviceImageGdi2D;
		}
		var image = new DeviceImageGdi2D(this.Source, this.Bits);
		if (change) {
			// GetThumbnailImage makes a new bitmap of the truncated integer size. The full-size
			// device image is then disposed, and the cache holds only the wrapper around the
			// thumbnail.
			GdiBitmap bitmap = image.GetBitmap();
			bitmap = (GdiBitmap)bitmap.GetThumbnailImage((int)sourceSize.X, (int)sourceSize.Y, null, IntPtr.Zero);
			image.Dispose();
			image = new DeviceImageGdi2D(bitmap, null);
		}
		this.bitmapSourceDeviceImageGdi2D = new DeviceImageResource<DeviceImageGdi2D>(image);
		this.bitmapSourceDeviceImageGdi2D.Keep();
		return this.bitmapSourceDeviceImageGdi2D;
	}

	private void DisposeDeviceImageGdi2D() {
		if (this.bitmapSourceDeviceImageGdi2D != null) {
			this.bitmapSourceDeviceImageGdi2D.Unkeep();
			this.bitmapSourceDeviceImageGdi2D = null;
		}
	}

	/// <summary>
	/// Builds a frozen copy of Source. Unlike the other backends this cache is not Keep'd, and
	/// DisposeDeviceImageWpf only clears the field. Wpf2D drawing and the preview share it.
	/// </summary>
	private DeviceImageResource GetDeviceImageWpf() {
		if (this.bitmapSourceDeviceImageWpf == null) {
			BitmapSource bitmap = BitmapUtility.GetFrozenBitmap(this.Source);
			DeviceImageWpf2D bitmapSourceDeviceImage = new DeviceImageWpf2D(bitmap);
			this.bitmapSourceDeviceImageWpf = new DeviceImageResource<DeviceImageWpf2D>(bitmapSourceDeviceImage);
		}
		return this.bitmapSourceDeviceImageWpf;
	}

	private DeviceImageResource GetDeviceImageWpf2D<TDeviceImage>(Devices.Wpf2D.ElementDrawContextWpf2D context) where TDeviceImage : DeviceImage {
		return this.GetDeviceImageWpf();
	}

	private void DisposeDeviceImageWpf() {
		this.bitmapSourceDeviceImageWpf = null;
	}

	// Gdi2Dとは別のっぽ
	private DeviceImageResource bitmapSourceDeviceImageWpf;



	public override BitmapSource Source {
		get { return this.imageData.Image; }
	}

	public override Vector2 SourceSize {
		get { return this.imageData.ImageSize; }
	}

	[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Source")]
	public BitmapSource BitmapSource {
		get { return this.Source; }
	}

	/// <summary>
	/// Each backend's cache is released only when the context matches that backend's render target
	/// type. The checks are independent ifs, so one call can release several caches.
	/// </summary>
	protected override void DisposeResource(ResourceDisposeContext context) {
		if (ResourceDisposeContext.Matches(context, typeof(Devices.Direct3D112D.RenderTargetDirect3D112D))) {
			this.DisposeDeviceImageDirect3D112D();
		}

		if (ResourceDisposeContext.Matches(context, typeof(Devices.Direct3D11.RenderTargetDirect3D11))) {
			this.DisposeDeviceImageDirect3D11();
		}

		if (ResourceDisposeContext.Matches(context, typeof(Devices.Gdi2D.RenderTargetGdi2D))) {
			this.DisposeDeviceImageGdi2D();
		}

		if (ResourceDisposeContext.Matches(context, typeof(Devices.Direct2D1.RenderTargetDirect2D1))) {
			this.DisposeDeviceImageDirect2D1();
		}

		if (ResourceDisposeContext.Matches(context, typeof(Devices.Direct3D9.RenderTargetDirect3D9))) {
			this.DisposeDeviceImageDirect3D9();
		}

		if (ResourceDisposeContext.Matches(context, typeof(Devices.Wpf2D.RenderTargetWpf2D))) {
			this.DisposeDeviceImageWpf();
		}
	}

	/// <summary>
	/// The context is tested in this order and the first matching type decides the backend; a
	/// context of any other type gets null.
	/// </summary>
	protected override DeviceImageResource GetDeviceImageCore<T>(ElementDrawContext context) {
		if (context is Devices.Direct3D112D.ElementDrawContextDirect3D112D) {
			return this.GetDeviceImageDirect3D112D<T>((Devices.Direct3D112D.ElementDrawContextDirect3D112D)context);
		} else if (context is Devices.Direct2D1.ElementDrawContextDirect2D1) {
			return this.GetDeviceImageDirect2D1<T>((Devices.Direct2D1.ElementDrawContextDirect2D1)context);
		} else if (context is Devices.Direct3D11.ElementDrawContextDirect3D11) {
			return this.GetDeviceImageDirect3D11<T>((Devices.Direct3D11.ElementDrawContextDirect3D11)context);
		} else if (context is Devices.Wpf2D.ElementDrawContextWpf2D) {
			return this.GetDeviceImageWpf2D<T>((Devices.Wpf2D.ElementDrawContextWpf2D)context);
		} else if (context is Devices.Gdi2D.ElementDrawContextGdi2D) {
			return this.GetDeviceImageGdi2D<T>((Devices.Gdi2D.ElementDrawContextGdi2D)context);
		} else if (context is Devices.Direct3D9.ElementDrawContextDirect3D9) {
			return this.GetDeviceImageDirect3D9<T>((Devices.Direct3D9.ElementDrawContextDirect3D9)context);
		} else {
			return null;
		}
	}

	/// <summary>
	/// The preview always uses the WPF device image and shares its cache with Wpf2D drawing.
	/// </summary>
	public override DeviceImageResource GetPreviewDeviceImage() {
		return this.GetDeviceImageWpf();
	}
}
}
