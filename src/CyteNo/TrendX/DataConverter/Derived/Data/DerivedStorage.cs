using System;
using System.Collections.Generic;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.DataConverter.Derived.Data
{
    /// <summary>
    /// 変換作業領域。読込コマンドが作る変換モデル (<see cref="dcModel"/>) として働き、登録された要素を
    /// 保持して、<see cref="Commit"/> でビジュアルモデルに書き込みます。
    /// </summary>
    public class DerivedStorage : dcModel
    {
        private readonly Model model;
        private readonly List<dcElement> elements = new List<dcElement>();

        /// <summary>
        /// 書き込み先のモデルを指定して、空のマップを持つ作業領域を初期化します。
        /// 図形マップの縮尺、ホームエリア、有効エリアはモデルのものから始まります。
        /// </summary>
        /// <param name="model">変換した要素を書き込むモデル。</param>
        public DerivedStorage(Model model)
        {
            this.model = model;
            this.LayerMap = new dcLayerMap();
            this.UserLayer0Map = new dcLayerMap();
            this.UserLayer1Map = new dcLayerMap();
            this.PenColorMap = new dcPenColorMap();
            this.PenDashStyleMap = new dcPenDashStyleMap();
            this.PenThicknessMap = new dcPenThicknessMap();
            this.LayerSetMap = new dcLayerSetMap();
            this.FigureMap = new dcFigureMap() { RootScale = model.FigureMap.RootScale };
            this.HomeArea = new dcHomeArea() { Rect = model.HomeArea.Rect.ToDcRect3D() };
            this.EffectiveArea = model.EffectiveArea.ToDcRect3D();
        }

        /// <summary>
        /// 要素が参照するレイヤーを、レイヤーマップにないとき登録するかどうかを取得または設定します。
        /// </summary>
        public bool IsRegisterReferedToLevel { get; set; }

        /// <summary>
        /// 要素を読み込んだ順に登録します。要素の <see cref="dcElement.ElementDepth"/> が木の深さです。
        /// </summary>
        /// <param name="element">登録する要素。</param>
        public void Register(dcElement element)
        {
            if (element == null)
                return;
            if (this.IsRegisterReferedToLevel && !this.LayerMap.ContainsKey(element.Header.Layer))
                this.LayerMap.Add(element.Header.Layer, new dcLayerItem() { IsVisible = true, IsSearchable = true, IsSnappable = true });
            this.elements.Add(element);
        }

        /// <summary>
        /// 変換モデルのレイヤー、ペン、レイヤー集合のうちモデルにないものと、登録された要素をモデルに書き込みます。
        /// 要素はメインブロックの末尾に、深さに従って前の要素の子として挿入します。
        /// モデルの要素にならない要素は、その子孫とともに飛ばします。
        /// </summary>
        /// <param name="source">書き込む変換モデル。</param>
        public void Commit(dcModel source)
        {
            CommitLayers(source.LayerMap, this.model.LayerMap);
            CommitLayers(source.UserLayer0Map, this.model.UserLayer0Map);
            CommitLayers(source.UserLayer1Map, this.model.UserLayer1Map);
            CommitItems(source.PenColorMap, this.model.PenColorMap, item => new PenColorItem() { Color = item.Color });
            CommitItems(source.PenDashStyleMap, this.model.PenDashStyleMap, item => new PenDashStyleItem() { DashStyle = item.DashStyle, Color = item.Color });
            CommitItems(source.PenThicknessMap, this.model.PenThicknessMap, item => new PenThicknessItem() { Thickness = item.Thickness, Color = item.Color });
            if (source.LayerSetMap != null)
            {
                foreach (dcLayerSetItem item in source.LayerSetMap.Values)
                {
                    var set = new LayerSet(item.Name);
                    foreach (uint layer in item.LayerIndex)
                        set.Items.Add(new LayerSetItem(layer));
                    this.model.LayerSets.Add(set);
                }
            }

            var iterator = new ElementIterator(this.model.ElementBlocks.Main);
            int depth = -1;
            int skippedDepth = int.MaxValue;
            foreach (dcElement element in this.elements)
            {
                int elementDepth = System.Math.Max(element.ElementDepth, 0);
                if (elementDepth > skippedDepth)
                    continue;
                skippedDepth = int.MaxValue;
                Element converted = ModelDataConverter.ToModelElement(element);
                if (converted == null)
                {
                    skippedDepth = elementDepth;
                    continue;
                }
                elementDepth = System.Math.Min(elementDepth, depth + 1);
                for (; depth >= elementDepth; depth--)
                    iterator.SeekParent();
                iterator.Insert(converted, ElementRelationship.Children);
                depth = elementDepth;
            }
            this.elements.Clear();
        }

        private static void CommitLayers(dcLayerMap source, LayerMap target)
        {
            CommitItems(source, target, item => new LayerItem()
            {
                Name = item.Name,
                Color = item.Color,
                IsVisible = item.IsVisible,
                IsSearchable = item.IsSearchable,
                IsSnappable = item.IsSnappable,
                Purpose = (LayerPurpose)item.Purpose,
                RegularPenColor = item.RegularPenColor,
                RegularPenDashStyle = item.RegularPenDashStyle,
                RegularPenThickness = item.RegularPenThickness,
                RenderOrder = item.RenderOrder,
            });
        }

        private static void CommitItems<TSource, TTarget>(dcMap<TSource> source, MapBase<TTarget> target, Func<TSource, TTarget> convert)
            where TSource : class
            where TTarget : MapItemBase<TTarget>, CyteNo.TrendX.Data.UndoManager.ISimpleUndoItem
        {
            if (source == null)
                return;
            foreach (KeyValuePair<uint, TSource> pair in source)
            {
                if (!target.ContainsKey(pair.Key))
                    target.Add(pair.Key, convert(pair.Value));
            }
        }
    }
}
