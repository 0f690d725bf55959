/*
 * Holds a 3D element made of several meshes, each paired by array index with an optional material,
 * and connects that data to saving, loading, cloning, drawing and editing operations. LoadCore and
 * SaveCore map the Features, Materials and Meshes fields to and from XML. Draw picks the Direct3D
 * 11 or Direct3D 9 path, builds one brush per material whose mesh is non-empty, and reuses a
 * cached device resource that DisposeResource releases. The general OperateCore dispatches each
 * operation to a typed overload that reads or changes the fields in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using Vector3 = CyteNo.TrendX.Math.Geometry.Vector3;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
  /// <summary>
  /// 複合メッシュ 3D要素。
  /// </summary>
  /// 
  public class CompoundMesh3DElement :
    Element,
    IFeaturedElement3D
  {
    /// <summary>
    /// Features, Materials and Meshes are the element's persisted state. The draw paths pair
    /// Materials[i] with Meshes[i], so they read Meshes at every index that Materials has.
    /// </summary>
    public ElementFeatures3D Features;
    public Material[] Materials;
    public Mesh3D[] Meshes;

    /// 
    protected CompoundMesh3DElement(
      ElementFactory factory, ElementStates states, ElementHeader header,
      ElementFeatures3D features, Material[] materials, Mesh3D[] meshes) :
      base(factory, states, header)
    {
      // The arrays are stored as given. CloneCore passes fresh arrays here, so a clone never
      // shares them with the source.
      Features = features;
      this.Materials = materials;
      Meshes = meshes;
    }

    /// 
    protected CompoundMesh3DElement(ElementFactory factory) :
      base(factory)
    {
      // Nothing to do.
    }

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    /// 
    public CompoundMesh3DElement() :
      this(CompoundMesh3DElementFactory.Instance)
    {
      // Nothing to do.
    }

    #region 操作

    protected override Element CloneCore()
    {
      // Copies each material with its own Clone and keeps null slots, so the clone keeps the same
      // index pairing with meshes. A null Materials array stays null.
      Material[] materials =
        Materials != null ?
        Materials.Select(mtr => mtr != null ? mtr.Clone() : null).ToArray() : null;
      // Copies each mesh with Clone. Features, States and Header are passed through to the new
      // element unchanged.
      Mesh3D[] meshes = Meshes != null ? Meshes.Select(msh => msh.Clone()).ToArray() : null;
      return new CompoundMesh3DElement(Factory, States, Header,
        Features, materials, meshes);
    }

    /// <summary>
    /// リソースを破棄します。
    /// </summary>
    /// 
    /// <param name="context">
    /// 描画デバイスの文脈の型。
    /// </param>
    /// <param name="completely">
    /// 完全な破棄を行うなら true 。
    /// 各表示ウィンドウで一律に使われているだけで、個別の制御では利用されません。
    /// </param>
    /// 
    public override void DisposeResource(ResourceDisposeContext context, bool completely)
    {
      // The two backend checks are independent ifs rather than else-if, so a context that matches
      // both releases both cached resources.
      if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D11)))
        DisposeResourceDirect3D11(completely);
      if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D9)))
        DisposeResourceDirect3D9(completely);

      base.DisposeResource(context, completely);
    }

    protected override void SaveCore(DocumentStorer storer, XmlElement element)
    {
      base.SaveCore(storer, element);

      XmlDocument document = storer.Document;

      // Features is written only when it is non-zero. LoadCore resets it to 0 first, so a missing
      // attribute reads back as 0.
      if (Features != 0) element.SetAttribute("Features", Features.ToString());

      if (Materials != null)
      {
        XmlElement materials_element = document.CreateElement("Materials");
        element.AppendChild(materials_element);

        foreach (Material material in Materials)
        {
          // A null material is written as an empty Material element. The slot count and index
          // order are kept, so meshes still line up with their materials after loading.
          if (material != null)
            material.Save(storer, materials_element, "Material");
          else
          {
            XmlElement material_element = document.CreateElement("Material");
            materials_element.AppendChild(material_element);
          }
        }
      }

      if (Meshes != null)
      {
        XmlElement meshes_element = document.CreateElement("Meshes");
        element.AppendChild(meshes_element);

        foreach (Mesh3D mesh in Meshes)
        {
          XmlElement mesh_element = document.CreateElement("Mesh");
          meshes_element.AppendChild(mesh_element);

          // Each mesh becomes its own Mesh element, with the mesh text from ToString in a Mesh
          // attribute. LoadCore parses that text back with Mesh3D.TryParse.
          mesh_element.SetAttribute("Mesh", mesh.ToString());
        }
      }
    }

    protected override void LoadCore(DocumentLoader loader, XmlElement element)
    {
      base.LoadCore(loader, element);

      // The fields are cleared first so that nothing from the element's earlier state survives a
      // load. An array stays null unless at least one entry is read.
      Features = 0;
      Materials = null;
      Meshes = null;

      List<Material> materials = new List<Material>();
      List<Mesh3D> meshes = new List<Mesh3D>();

      // Name atoms.
      object atom_Features = loader.GetAtomizedName("Features");
      // Names are compared by reference against these atoms. This relies on the loader returning
      // the same atomized string instances that the XML document uses for its element and
      // attribute names.
      object atom_Materials = loader.GetAtomizedName("Materials");
      object atom_Material = loader.GetAtomizedName("Material");
      object atom_Meshes = loader.GetAtomizedName("Meshes");
      object atom_Mesh = loader.GetAtomizedName("Mesh");

      foreach (XmlAttribute attribute in element.Attributes)
      {
        object atom_attribute_name = attribute.Name;
        string attribute_value = attribute.Value;

        // A Features value that Enum.TryParse rejects is ignored, leaving Features at 0.
        if (object.ReferenceEquals(atom_attribute_name, atom_Features))
        {
          ElementFeatures3D features;
          if (Enum.TryParse(attribute_value, out features)) Features = features;
        }
        else if (object.ReferenceEquals(atom_attribute_name, atom_Mesh))
        {
          // A Mesh attribute directly on the element is also accepted, but it is added only when
          // it parses. It is collected before any child Meshes, so it comes first in the list.
          Mesh3D mesh;
          if (Mesh3D.TryParse(attribute_value, out mesh)) meshes.Add(mesh);
        }
      }

      foreach (XmlNode node in element.ChildNodes)
      {
        if (node.NodeType != XmlNodeType.Element) continue;
        XmlElement child_element = (XmlElement)node;

        object atom_child_element_name = child_element.Name;

        // Two material layouts are read: Material elements inside a Materials wrapper, and a bare
        // Material child, which the last branch handles. Both append in document order.
        if (object.ReferenceEquals(atom_child_element_name, atom_Materials))
        {
          foreach (XmlNode child_node in child_element.ChildNodes)
          {
            if (child_node.NodeType != XmlNodeType.Element) continue;
            XmlElement material_element = (XmlElement)child_node;

            object atom_material_name = material_element.Name;

            if (object.ReferenceEquals(atom_material_name, atom_Material))
            {
              Material material = Material.Load(loader, material_element);
              materials.Add(material);
            }
          }
        }
        else if (object.ReferenceEquals(atom_child_element_name, atom_Meshes))
        {
          foreach (XmlNode child_node in child_element.ChildNodes)
          {
            if (child_node.NodeType != XmlNodeType.Element) continue;
            XmlElement mesh_element = (XmlElement)child_node;

            object atom_mesh_name = mesh_element.Name;

            if (object.ReferenceEquals(atom_mesh_name, atom_Mesh))
            {
              foreach (XmlAttribute attribute in mesh_element.Attributes)
              {
                object atom_attribute_name = attribute.Name;
                string attribute_value = attribute.Value;

                if (object.ReferenceEquals(atom_attribute_name, atom_Mesh))
                {
                  Mesh3D mesh;
                  // Unlike the attribute case, the mesh is added whatever TryParse returns. Each
                  // Mesh element with a Mesh attribute therefore yields one entry.
                  Mesh3D.TryParse(attribute_value, out mesh);
                  meshes.Add(mesh);
                }
              }
            }
          }
        }
        else if (object.ReferenceEquals(atom_child_element_name, atom_Material))
        {
          Material material = Material.Load(loader, child_element);
          materials.Add(material);
        }
      }

      // Empty lists leave the fields null instead of zero-length arrays, matching how SaveCore
      // writes nothing for null arrays.
      if (materials.Count != 0) Materials = materials.ToArray();
      if (meshes.Count != 0) Meshes = meshes.ToArray();
    }

    public override void OutputDebugDocument(DebuggeeDocumentator documentator)
    {
      base.OutputDebugDocument(documentator);

      // Each material and mesh gets its own nested section. A null material produces an empty
      // Material section, so the section count matches the array length.
      documentator.AddParagraph("Features", Features);

      if (Materials != null)
      {
        documentator.BeginSection("Materials");

        foreach (Material material in Materials)
        {
          documentator.BeginSection("Material");

          if (material != null) ((IDebuggee)material).OutputDocument(documentator);

          documentator.EndSection();
        }

        documentator.EndSection();
      }

      if (Meshes != null)
      {
        documentator.BeginSection("Meshes");

        foreach (Mesh3D mesh in Meshes)
        {
          documentator.BeginSection("Mesh");

          documentator.AddParagraph("Mesh", mesh);

          documentator.EndSection();
        }

        documentator.EndSection();
      }
    }

    public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
    {
      base.Draw(context, modifier);

      // An Invisible flag or an empty mesh set ends drawing before any backend resource is
      // created.
      if ((Features & ElementFeatures3D.Invisible) != 0) return;
      if (Meshes == null || Meshes.Length == 0) return;

      // The Direct3D 11 context is tried first and returns at once, so at most one backend draws
      // per call.
      ElementDrawContextDirect3D11 context_Direct3D11 = context as ElementDrawContextDirect3D11;
      if (context_Direct3D11 != null)
      {
        Draw(context_Direct3D11, modifier);
        return;
      }

      ElementDrawContextDirect3D9 context_Direct3D9 = context as ElementDrawContextDirect3D9;
      if (context_Direct3D9 != null) Draw(context_Direct3D9, modifier);
    }

    #endregion

    /// <summary>
    /// Exposes the public Features field through the interface, for callers that only hold an
    /// IFeaturedElement3D.
    /// </summary>
    ElementFeatures3D IFeaturedElement3D.Features
    {
      get { return Features; }
    }

    #region 非シリアライズ情報

    #region Direct3D 11

    /// <summary>
    /// The Direct3D 11 resource is built lazily on the first draw and reused until
    /// DisposeResourceDirect3D11 releases it.
    /// </summary>
    private Mesh3DElementResourceDirect3D11 resourceDirect3D11 = null;

    private Mesh3DElementResourceDirect3D11
    CreateResourceDirect3D11(ElementDrawContextDirect3D11 context)
    {
      // The cached resource is returned as is. It was built from the Meshes and Materials arrays
      // as they were at creation time.
      if (resourceDirect3D11 != null) return resourceDirect3D11;

      resourceDirect3D11 = new Mesh3DElementResourceDirect3D11
      (
        context,
        Meshes,
        Materials
      );

      // Keep is paired with the Unkeep in DisposeResourceDirect3D11. Clearing the field there lets
      // the next draw build a fresh resource.
      resourceDirect3D11.Keep();

      return resourceDirect3D11;
    }

    private void DisposeResourceDirect3D11(bool completely)
    {
      if (resourceDirect3D11 != null)
      {
        resourceDirect3D11.Unkeep();
        resourceDirect3D11 = null;
      }
    }

    private void Draw(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
    {
      Model document = context.Model;

      // Without materials no brushes can be made, so a mesh with no materials is not drawn on this
      // path.
      if (Materials == null) return;

      // Each material is paired with the mesh at the same index, and materials whose mesh IsEmpty
      // are skipped. For example, with three materials and an empty Meshes[1], only the brushes
      // for indices 0 and 2 are built, in that order.
      ElementBrushFragmentDirect3D11[] brushes = (
        from item in Materials.Select
        ((mtr, idx) => new { Material = mtr, Index = idx })
        where !Meshes[item.Index].IsEmpty
        select context.CreateMaterialBrush(modifier, States, item.Material, null)
      ).ToArray();

      // If every brush came back null (or none were built), there is nothing to draw, and no
      // resource is created.
      if (brushes.All(brs => brs == null)) return;

      // The modifier supplies an optional element-to-world matrix. It is handed to the fragment as
      // is, even when it is null.
      Matrix4? matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

      Mesh3DElementResourceDirect3D11 resource = CreateResourceDirect3D11(context);

      Mesh3DElementDrawFragmentDirect3D11 fragment =
        new Mesh3DElementDrawFragmentDirect3D11(resource, brushes, matrix);

      context.AddFragment(fragment);
    }

    #endregion

    #region Direct3D 9

    private Mesh3DElementResourceDirect3D9 resourceDirect3D9 = null;

    private Mesh3DElementResourceDirect3D9
    CreateResourceDirect3D9(ElementDrawContextDirect3D9 context)
    {
      // The same cache-then-Keep pattern as the Direct3D 11 path. Here the resource is released by
      // DisposeResourceDirect3D9.
      if (resourceDirect3D9 != null) return resourceDirect3D9;

      resourceDirect3D9 = new Mesh3DElementResourceDirect3D9
      (
        context,
        Meshes,
        Materials
      );

      resourceDirect3D9.Keep();

      return resourceDirect3D9;
    }

    private void DisposeResourceDirect3D9(bool completely)
    {
      if (resourceDirect3D9 != null)
      {
        resourceDirect3D9.Unkeep();
        resourceDirect3D9 = null;
      }
    }

    private void Draw(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
    {
      Model document = context.Model;

      if (Materials == null) return;

      // Brushes are selected exactly as on the Direct3D 11 path: one per material whose same-index
      // mesh is not empty.
      ElementBrushFragmentDirect3D9[] brushes = (
        from item in Materials.Select
        ((mtr, idx) => new { Material = mtr, Index = idx })
        where !Meshes[item.Index].IsEmpty
        select context.CreateMaterialBrush(modifier, States, item.Material, null)
      ).ToArray();

      if (brushes.All(brs => brs == null)) return;

      Matrix4? matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

      // Unlike the Direct3D 11 path, this fragment also needs a per-type resource, which is
      // fetched from the model's collection of element type resources.
      ElementTypeResourceCollection resources = document.ElementTypeResources;
      Mesh3DElementTypeResourceDirect3D9 type_resource =
        resources.GetItem<Mesh3DElementTypeResourceDirect3D9>();

      Mesh3DElementResourceDirect3D9 resource = CreateResourceDirect3D9(context);

      Mesh3DElementDrawFragmentDirect3D9 fragment =
        new Mesh3DElementDrawFragmentDirect3D9(type_resource, resource, brushes, matrix);

      context.AddFragment(fragment);
    }

    #endregion

    #endregion

    #region 操作の実行

    #region 要素共通

    protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
    {
      bool exact = operation.RequiresExact;
      Matrix4? matrix = operation.GetMatrix3D(modifier);

      // Four cases: exact or rough bounds, each computed with or without the transform matrix.
      // When there is no matrix, the meshes' own coordinates are used.
      Rect3D bounds = matrix.HasValue ?
        exact ?
        Mesh3D.GetTransformedBounds(Meshes, matrix.Value) :
        Mesh3D.GetTransformedRoughBounds(Meshes, matrix.Value) :
        exact ?
        Mesh3D.GetBounds(Meshes) :
        Mesh3D.GetRoughBounds(Meshes);
      // Bounds are always reported, tagged as PreferredBarBounds, so this overload always returns
      // true.
      operation.SetBounds(bounds, ElementBoundsPurpose.PreferredBarBounds, exact, false);

      return true;
    }

    protected bool OperateCore(EnumerateMaterials3DElementOperation operation, OperationElementModifier modifier)
    {
      if (Materials == null) return false;
      bool operated = false;

      // Null material slots are skipped. The result is true only if at least one non-null material
      // was passed to the operation.
      foreach (Material material in Materials)
        if (material != null)
        {
          operation.Act(material);
          operated = true;
        }

      return operated;
    }

    protected bool OperateCore(GetMaterial3DElementOperation operation, OperationElementModifier modifier)
    {
      if (Materials == null) return false;
      bool operated = false;

      foreach (Material material in Materials)
        if (material != null)
        {
          operation.AddMaterial(material);
          operated = true;
        }

      return operated;
    }

    protected bool OperateCore(SetMaterial3DElementOperation operation, OperationElementModifier modifier)
    {
      if (Materials == null) return false;
      bool operated = false;

      // The operation may replace a material through the ref argument, so each result is stored
      // back in its slot. Null slots stay null.
      for (int i = 0; i < Materials.Length; i++)
      {
        Material material = Materials[i];

        if (material != null)
        {
          operation.UpdateMaterial(ref material);
          Materials[i] = material;

          operated = true;
        }
      }

      return operated;
    }

    protected bool OperateCore(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
    {
      if (Meshes == null) return false;
      bool operated = false;

      // Each mesh is offered with a null material. The result is true if any call to Act returned
      // true.
      foreach (Mesh3D mesh in Meshes)
        if (operation.Act(modifier, null, mesh, true, true, false))
          operated = true;

      return operated;
    }

    protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
    {
      return HitTest3DElementImplementer.Operate(operation, modifier, this);
    }

    protected bool OperateCore(ChangeCoordinateSystem3DElementOperation operation, OperationElementModifier modifier)
    {
      // An empty mesh set, or a modifier that gives no actual matrix, leaves the element unchanged
      // and reports false.
      if (Meshes == null || Meshes.Length == 0) return false;

      Matrix4? local_matrix = operation.GetActualMatrix(modifier);
      if (!local_matrix.HasValue) return false;

      for (int i = 0; i < Meshes.Length; i++)
      {
        // Each mesh is copied out of its slot, transformed, and stored back, so the changed mesh
        // replaces the old entry.
        Mesh3D mesh = Meshes[i];
        mesh.Transform(local_matrix.Value);
        Meshes[i] = mesh;
      }

      return true;
    }

    protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
    {
      if (Meshes == null || Meshes.Length == 0) return false;
      // The translation is combined with the modifier and the operation's base matrix into one
      // matrix, which is then applied to every point.
      Matrix4 matrix = OperationElementModifier.GetTransformMatrix3D
      (
        modifier,
        Matrix4.Translation(operation.Vector),
        operation.BaseMatrix
      );

      for (int i = 0; i < Meshes.Length; i++)
      {
        Mesh3D mesh = Meshes[i];

        for (int j = 0; j < mesh.Points.Length; j++)
        {
          // Points are edited inside each mesh's Points array, which changes the mesh held in
          // Meshes without writing it back.
          Vector3 point = mesh.Points[j];
          point.TransformPoint(matrix);
          mesh.Points[j] = point;
        }
      }

      return true;
    }

    protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
    {
      if (Meshes == null || Meshes.Length == 0) return false;
      // Scaling is about operation.Origin. It is applied point by point in the same way as
      // translation.
      Matrix4 matrix = OperationElementModifier.GetTransformMatrix3D
      (
        modifier,
        Matrix4.ScalingAt(operation.Scaling, operation.Origin),
        operation.BaseMatrix
      );

      for (int i = 0; i < Meshes.Length; i++)
      {
        Mesh3D mesh = Meshes[i];

        for (int j = 0; j < mesh.Points.Length; j++)
        {
          Vector3 point = mesh.Points[j];
          point.TransformPoint(matrix);
          mesh.Points[j] = point;
        }
      }

      return true;
    }

    #endregion

    #region 3D要素専用

    protected bool OperateCore(GetDrawCondition3DElementOperation operation, OperationElementModifier modifier)
    {
      if (Materials == null) return false;

      bool operated = false;

      // Update is called for each non-null material in order, letting every material contribute to
      // the draw condition.
      foreach (Material material in Materials)
      {
        if (material != null)
        {
          operation.Update(material);
          operated = true;
        }
      }

      return operated;
    }

    /// <summary>
    /// 他の要素に要素を分解する。
    /// </summary>
    /// 
    protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
    {
      // Disassembling yields the element itself, or a clone when the operation asks for standard
      // elements to be cloned, so the source element is not changed.
      Element new_element = operation.ClonesStandardElement ? Clone() : this;
      operation.AddElement(new_element);

      return true;
    }

    #endregion

    #endregion

    #region 操作の実行

    protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
    {
      // Each as-cast is tried in turn and the first match handles the operation. Anything
      // unmatched falls through to the base class.
      GetBoundsElementOperation operation_GetBounds = operation as GetBoundsElementOperation;
      if (operation_GetBounds != null) return OperateCore(operation_GetBounds, modifier);

      EnumerateMaterials3DElementOperation operation_EnumerateMaterials = operation as EnumerateMaterials3DElementOperation;
      if (operation_EnumerateMaterials != null) return OperateCore(operation_EnumerateMaterials, modifier);

      GetMaterial3DElementOperation operation_GetMaterial = operation as GetMaterial3DElementOperation;
      if (operation_GetMaterial != null) return OperateCore(operation_GetMaterial, modifier);

      SetMaterial3DElementOperation operation_SetMaterial = operation as SetMaterial3DElementOperation;
      if (operation_SetMaterial != null) return OperateCore(operation_SetMaterial, modifier);

      EnumeratePrimitives3DElementOperation operation_EnumeratePrimitives = operation as EnumeratePrimitives3DElementOperation;
      if (operation_EnumeratePrimitives != null) return OperateCore(operation_EnumeratePrimitives, modifier);

      HitTestElementOperation operation_HitTest = operation as HitTestElementOperation;
      if (operation_HitTest != null) return OperateCore(operation_HitTest, modifier);

      ChangeCoordinateSystem3DElementOperation operation_ChangeCoordinateSystem =
        operation as ChangeCoordinateSystem3DElementOperation;
      if (operation_ChangeCoordinateSystem != null) return OperateCore(operation_ChangeCoordinateSystem, modifier);

      TranslateElementOperation operation_Translate = operation as TranslateElementOperation;
      if (operation_Translate != null) return OperateCore(operation_Translate, modifier);

      ScaleElementOperation operation_Scale = operation as ScaleElementOperation;
      if (operation_Scale != null) return OperateCore(operation_Scale, modifier);

      GetTrackersElementOperation operation_GetTrackers = operation as GetTrackersElementOperation;
      if (operation_GetTrackers != null) return OperateCore(operation_GetTrackers, modifier);

      TrackElementOperation operation_Track = operation as TrackElementOperation;
      if (operation_Track != null) return OperateCore(operation_Track, modifier);

      GetDrawCondition3DElementOperation operation_GetDrawCondition = operation as GetDrawCondition3DElementOperation;
      if (operation_GetDrawCondition != null) return OperateCore(operation_GetDrawCondition, modifier);

      DisassembleElementOperation operation_GetExsternalElements = operation as DisassembleElementOperation;
      if (operation_GetExsternalElements != null) return OperateCore(operation_GetExsternalElements, modifier);

      return base.OperateCore(operation, modifier);
    }

    protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
    {
      if (Meshes == null || Meshes.Length == 0) return false;

      // All points share the same settings (NormalTarget, fixed UnitZ vector), and they are mapped
      // from element to section space by the modifier's matrix.
      Matrix4? matrix = OperationElementModifier.GetElementToSectionMatrix3D(modifier);
      TrackerType type = TrackerType.NormalTarget;
      TrackerVectorType vector_type = TrackerVectorType.Fix;
      Vector3 vector = Vector3.UnitZ;
      // The tag counts points across all meshes in order. For meshes with 3 and 4 points, the tags
      // are 0–2 and 3–6, which is the flat index that TrackElement decodes.
      uint tag = 0;

      foreach (Mesh3D mesh in Meshes)
        foreach (Vector3 point in mesh.Points)
          operation.AddTracker(matrix, type, point, vector_type, vector, tag++);

      return true;
    }

    protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
    {
      if (Meshes == null || Meshes.Length == 0) return false;

      Vector3 vector = operation.Vector;

      Matrix4? matrix = OperationElementModifier.GetSectionToElementMatrix3D(modifier);
      // The drag vector arrives in section space and is converted into element space before it is
      // added to a point.
      if (matrix != null) vector.TransformVector(matrix.Value);

      uint tag = operation.Tracker.Tag;
      int meshes_total_length = 0;

      foreach (Mesh3D mesh in Meshes)
      {
        // Finds the mesh holding the flat tag. For meshes of 3 and 4 points and tag 5: 0+3>5
        // fails, so the running total becomes 3; then 3+4>5 holds, so the point at 5-3=2 in the
        // second mesh moves.
        if (meshes_total_length + mesh.Points.Length > tag)
        {
          Vector3 point = mesh.Points[tag - meshes_total_length];
          point += vector;
          mesh.Points[tag - meshes_total_length] = point;

          break;
        }

        meshes_total_length += mesh.Points.Length;
      }

      // A tag past the last point moves nothing, but true is still returned.
      return true;
    }

    #endregion
  }
}
