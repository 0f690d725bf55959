/*
 * Turns exportable items into option flags and builds cached texture items from texture materials.
 * CreateFromMaterial drops materials whose alpha is zero or whose image key has no image with a
 * source. It raises reflectivity on materials below half alpha, then maps alpha and source
 * transparency onto access and toggle states. BuildFeatures reads an item's access mode and the
 * surface feature into OptionFlags. Equality and hashing combine the base identity with the stored
 * texture fields.
 */
using System;
using System.Windows;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.Collections.Extended;

internal abstract class ElementFeatureBuilder
{
    protected static OptionFlags BuildFeatures(ElementFeatures3D features, ExportItem item)
    {
        OptionFlags flags = OptionFlags.None;

        if (item != null)
        {
            AccessMode access = item.Access;

            bool canRead = (access & AccessMode.Read) != 0;
            bool canWrite = (access & AccessMode.Write) != 0;

            // Read gives Readable and its absence gives NotReadable, so a non-null item always
            // carries exactly one of the two; a null item adds neither.
            if (canRead)
                flags |= OptionFlags.Readable;
            else
                flags |= OptionFlags.NotReadable;

            if (canWrite)
                flags |= OptionFlags.Beta;
        }

        // Surface adds Gamma whether or not an item was given.
        if ((features & ElementFeatures3D.Surface) != 0)
            flags |= OptionFlags.Gamma;

        return flags;
    }

    public virtual Geometry2[] GetShaderPasses()
    {
        return null;
    }

    public abstract ModelPart[] GetMeshParts(ExportContext context);
}

internal sealed class CachedTexture : ExportItem
{
    public readonly ToggleState Flags;
    public readonly uint ImageKey;
    public readonly byte Alpha;
    public readonly TextureTileType TileType;

    private CachedTexture(TextureMaterial material, AccessMode access, ToggleState state)
        : base(material, access)
    {
        this.Flags = state;
        this.ImageKey = material.ImageKey;
        this.Alpha = material.Alpha;
        this.TileType = material.TileType;
    }

    public static CachedTexture CreateFromMaterial(TextureMaterial material, ExportContext context)
    {
        TextureMaterial texture = material;

        Image image;

        // Each rejection returns null, so callers must handle a missing texture.
        if (texture.Alpha == 0)
        {
            return null;
        }
        else if (!context.Images.TryGetValue(texture.ImageKey, out image))
        {
            return null;
        }
        else if (image.Source == null)
        {
            return null;
        }
        else
        {
            // Below 0x80 the Feel is created if absent and its Reflective raised to at least 1.0;
            // texture is the caller's material, so this changes it in place.
            if (texture.Alpha < 0x80)
            {
                if (texture.Feel == null)
                {
                    texture.Feel = new MaterialFeel();
                    texture.Feel.Reflective = 1.0f;
                }
                else if (texture.Feel.Reflective < 1.0f)
                {
                    texture.Feel.Reflective = 1.0f;
                }
            }

            AccessMode access = AccessMode.None;
            ToggleState state = ToggleState.Inactive;
            byte alpha = texture.Alpha;

            bool isTransparent = BitmapUtility.IsTransparent(image.Source);

            // Worked cases: alpha 0xff gives Write only, 0x90 gives Read and Write, 0x40 gives
            // Read only.
            if (alpha != 0xff)
                access |= AccessMode.Read;

            if (alpha >= 0x80)
                access |= AccessMode.Write;

            // Active is set only for fully opaque alpha whose image source is transparent.
            if (alpha == 0xff && isTransparent)
                state |= ToggleState.Active;

            return new CachedTexture(texture, access, state);
        }
    }

    public override int GetHashCode2()
    {
        // The XOR covers the same fields Equals compares, so equal instances hash alike.
        return base.GetHashCode2() ^
            this.Flags.GetHashCode() ^
            this.ImageKey.GetHashCode() ^
            this.Alpha.GetHashCode() ^
            this.TileType.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (!base.Equals(obj))
            return false;

        CachedTexture other = (CachedTexture)obj;

        if (this.Flags != other.Flags)
            return false;
        else if (this.ImageKey != other.ImageKey)
            return false;
        else if (this.Alpha != other.Alpha)
            return false;
        else if (this.TileType != other.TileType)
            return false;
        else
            return true;
    }

    #region ExportItem 成员

    /// <summary>
    /// Always returns a value here, never null.
    /// </summary>
    public override uint? GetImageKey()
    {
        return this.ImageKey;
    }

    #endregion
}
