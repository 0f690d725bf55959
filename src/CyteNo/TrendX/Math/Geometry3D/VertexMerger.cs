/*
 * Welds vertices of an indexed mesh that sit at practically the same position, then compacts the
 * vertex array. TryRun rejects empty input and then runs two passes. The merge pass rewrites
 * Indices so each duplicate's references point at a lower-numbered twin; the vertex itself stays
 * in place but becomes unreferenced. The removal pass then drops every unreferenced vertex and
 * renumbers Indices. Small meshes are compared pairwise, while larger ones are first bucketed into
 * a grid derived from bounds and the buckets are compared in parallel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CyteNo.TrendX.Math.Geometry;
using System.Collections.Generic;

namespace CyteNo.TrendX.Math.Geometry3D
{

    //************
    /// <summary>
    /// 頂点の配列と頂点番号の配列から，重複する頂点を統合し，
    /// 参照されない頂点を取り除きます．
    /// </summary>
    internal sealed class VertexMerger
    {
        /// <summary>
        /// After a successful run, Vertices may hold a new, shorter array, while Indices is
        /// rewritten in place, so callers read results back from these fields.
        /// </summary>
        public Vector3[] Vertices;
        public uint[] Indices;
        private readonly Rect3D bounds;
        public VertexMerger(Vector3[] vertices, uint[] indices, Rect3D bounds){
Vertices = vertices;
Indices = indices;
this.bounds = bounds;
}
        /// <summary>
        /// Returns false only for null or empty input; both passes always report success.
        /// </summary>
        public bool TryRun()
        {
            if (Vertices == null || Vertices.Length == 0)
                return false;

            if (Indices == null || Indices.Length == 0)
                return false;

            if (!this.MergeDuplicates())
                return false;

            if (this.RemoveUnusedVertices())
                return true;
            else
                return false;
        }


        /// <summary>
        /// 2つの頂点が重複しているかを調べ，重複していれば置き換えの対応を登録します．
        /// </summary>
        /// <param name="first">置き換えられる頂点の番号</param>
        /// <param name="second">置き換え先の頂点の番号</param>
        /// <param name="dictionary">置き換えの対応を格納するディクショナリ</param>
        /// <returns>重複していた場合はtrue，そうでない場合はfalse</returns>
        private bool TryAddDuplicate(uint first, uint second, ref Dictionary<uint, uint> dictionary)
        {
            // Only a near-zero difference counts as a duplicate, and first, the higher-numbered
            // vertex in both callers, is the one redirected.
            Vector3 diff = this.Vertices[second] - this.Vertices[first];

            if (!diff.IsTiny)
                return false;

            if (dictionary == null)
            {
                dictionary = new Dictionary<uint, uint>();
            }
            else
            {
                uint mapped;
                // If second was already redirected, first points straight at that target instead
                // of forming a chain.
                if (dictionary.TryGetValue(second, out mapped))
                    second = mapped;
            }

            // Add throws on a repeated key; both callers break after the first match for each
            // first vertex, so each key is added only once.
            dictionary.Add(first, second);
            return true;
        }


        //**************
        /// <summary>
        /// ディクショナリに格納された対応に従って，頂点番号を置き換えます．
        /// </summary>
        /// <param name="dictionary">変更内容を格納するディクショナリ</param>
        private void ApplyMapping(Dictionary<uint, uint> dictionary)
        {
            if (dictionary == null)
                return;

            // Each pair triggers a full scan of Indices, rewriting every occurrence of the key.
            foreach (KeyValuePair<uint, uint> pair in dictionary)
            {
                for (int i = 0; i < this.Indices.Length; i++)
                {
                    if (this.Indices[i] == pair.Key)
                        this.Indices[i] = pair.Value;
                }
            }
        }

        /// <summary>
        /// 総当りで重複点判定を実行します．
        /// </summary>
        private void MergeBruteForce()
        {
            Dictionary<uint, uint> dictionary = null;

            // Example: vertices 0, 1 and 2 coincide. With k=2, the first match is l=1, giving 2→1.
            // With k=1, the match is l=0, giving 1→0. Vertex 0 is never a key, so it survives.
            for (int k = this.Vertices.Length - 1; k >= 1; k--)
            {
                for (int l = k - 1; l >= 0; l--)
                {
                    if (this.TryAddDuplicate((uint)k, (uint)l, ref dictionary))
                        break;
                }
            }

            this.ApplyMapping(dictionary);
        }

        /// <summary>
        /// 点列の数が多い場合に
        /// 点列を粗く分割して小さなサブ空間群に分割し，
        /// 一つずつ，重複点判定を実行します．
        /// 具体的には，まず格子状にサブ空間を区切り，その区切られたそれぞれのサブ空間に対して
        /// 総当りで判定します．
        /// </summary>
        private void MergeByGrid()
        {
            Vector3 origin = this.bounds.Origin;
            Vector3 neigh = this.bounds.Size;
            double max = System.Math.Max(System.Math.Max(neigh.X, neigh.Y), neigh.Z);
            // The longest axis is split into 25 cells. For a size of (10, 5, 0), the side is 0.4
            // and the grid is 25 × 13 × 1.
            double ratioOfEachDivision = max / 25;

            //空間の大きさがほぼ０の場合は総当り法を使う．
            if (RealType.IsTiny(ratioOfEachDivision))
            {
                this.MergeBruteForce();
                return;
            }


            //空間のX軸方向のブロックの数
            int sizeOfX;
            //空間のY軸方向のブロックの数
            int sizeOfY;
            //空間のZ軸方向のブロックの数
            int sizeOfZ;

            //空間をブロック状に分割したときのブロックの数は sizeofX * sizeofY * sizeofZ
            //１軸方向にブロックの数が指定される．端数は切り上げ．

            //格子状に分割するたびの一辺の大きさはratioOfEachDivision

            sizeOfX = (int)System.Math.Max(System.Math.Ceiling(neigh.X / ratioOfEachDivision), 1);
            // Ceiling keeps a partial cell, and the floor of 1 covers a flat axis such as Z above,
            // where 0/0.4 gives 0.
            sizeOfY = (int)System.Math.Max(System.Math.Ceiling(neigh.Y / ratioOfEachDivision), 1);
            sizeOfZ = (int)System.Math.Max(System.Math.Ceiling(neigh.Z / ratioOfEachDivision), 1);

            //有効な頂点番号のリスト
            List<uint>[, ,] lists = new List<uint>[sizeOfX, sizeOfY, sizeOfZ];

            //１つのリストに含まれる平均的な頂点の数
            int averageOfCountsInALists = this.Vertices.Length / lists.Length;


            //有効な頂点をそれぞれに転記する

            for ( uint i = 0; i < this.Vertices.Length; i++ )
            {
                int rangeX;
                int rangeY;
                int rangeZ;

                Vector3 p = this.Vertices[i];

                Vector3 diff = p - origin;

                //格子状に分割された配列の添字の番号を求める．
                rangeX = (int)( diff.X / ratioOfEachDivision );
                // Truncation picks the cell. A vertex on the far face, such as diff.X = 10 with
                // side 0.4, yields 25 and is clamped to 24 below. Only the upper end is clamped,
                // so vertices are expected to lie at or beyond origin.
                rangeY = (int)( diff.Y / ratioOfEachDivision );
                rangeZ = (int)( diff.Z / ratioOfEachDivision );


                //範囲を超えた値が入力される可能性があるので，元に戻しておく．
                if ( rangeX > sizeOfX - 1 )
                    rangeX = sizeOfX - 1;
                if ( rangeY > sizeOfY - 1 )
                    rangeY = sizeOfY - 1;
                if ( rangeZ > sizeOfZ - 1 )
                    rangeZ = sizeOfZ - 1;

                // Cells are created only when first used, so empty cells stay null, and the
                // initial capacity is the average vertex count per cell.
                if ( lists[rangeX, rangeY, rangeZ] == null )
                    lists[rangeX, rangeY, rangeZ] = new List<uint>( averageOfCountsInALists );

                lists[rangeX, rangeY, rangeZ].Add( i );
            }

            //Threading.Tasks.Parallelクラスによるスレッドの制御を使って，
            //同時並行に重複点の判定を行っていく．

            Parallel.ForEach( lists.OfType<List<uint>>().Where( idxs => idxs != null ), idxs =>
            {
                // Each cell has its own dictionary whose keys and values all belong to this cell,
                // so any element of Indices is rewritten only by the task owning that vertex's
                // cell. Duplicates in different cells are never compared.
                Dictionary<uint, uint> dictionary = null;

                for ( int k = idxs.Count - 1; k >= 1; k-- )
                {
                    for ( int l = k - 1; l >= 0; l-- )
                    {
                        uint firstElementOfList;
                        uint secondElementOfList;

                        firstElementOfList = idxs[k];
                        secondElementOfList = idxs[l];

                        if ( this.TryAddDuplicate( firstElementOfList, secondElementOfList, ref dictionary ) )
                            break;

                    } //for l

                } //for k

                this.ApplyMapping(dictionary);

            } );
        }

        /// <summary>
        /// 重複する頂点を統合します．
        /// 頂点の数が多い場合は空間を格子状に分割して判定し，
        /// 少ない場合は総当り法で判定します．
        /// </summary>
        /// <returns>常にtrue</returns>
        private bool MergeDuplicates()
        {
            // Up to 300 vertices, the quadratic pairwise comparison is used without building a
            // grid.
            if (this.Vertices.Length <= 300)
            {
                //点の数が300以下の時には総当り法を使う．
                this.MergeBruteForce();
                return true;
            }

            this.MergeByGrid();
            return true;
        }

        /// <summary>
        /// 頂点番号から参照されていない頂点を取り除き，
        /// 新しい頂点の配列に合わせて頂点番号を付け直します．
        /// </summary>
        /// <returns>常にtrue</returns>
        private bool RemoveUnusedVertices()
        {
            // This array first holds a referenced flag per vertex, then the old-to-new number map,
            // with uint.MaxValue marking dropped vertices.
            uint[] countsOfValidPoints = new uint[this.Vertices.Length];

            //参照されている点に印を付けます．
            for (int i = 0; i < this.Indices.Length; i++)
            {
                // Every index must be less than Vertices.Length, or this line throws.
                countsOfValidPoints[this.Indices[i]] = 1;
            }


            uint outindex = 0;
            int j;
            // Example: with flags [1,0,1,1], the map becomes [0, Max, 1, 2] and outindex ends at
            // 3, the new vertex count.
            for (j = 0; j < countsOfValidPoints.Length; j++)
            {
                if (countsOfValidPoints[j] == 0)
                    countsOfValidPoints[j] = uint.MaxValue;
                else
                    countsOfValidPoints[j] = outindex++;
            }

            //全ての点が参照されている場合は何もしない．
            if (outindex == countsOfValidPoints.Length)
                return true;

            Vector3[] newVertices = new Vector3[outindex];
            uint count = 0;

            // Surviving vertices keep their relative order, matching the increasing numbers
            // assigned above.
            for (int i = 0; i < this.Vertices.Length; i++)
            {
                if (countsOfValidPoints[i] == uint.MaxValue)
                    continue;

                newVertices[count] = this.Vertices[i];
                count++;
            }

            //入力された点の配列を参照されない点が出現しない新しい点の配列に入れ替える．
            this.Vertices = newVertices;

            //インデックスごとに見ていって，さっき記録した新しい番号を使ってインデックスを定める．
            for (int i = 0; i < this.Indices.Length; i++)
            {
                uint index = this.Indices[i];

                if (countsOfValidPoints[index] == uint.MaxValue)
                    continue;

                // Each old index is replaced by its vertex's new position in the compacted array.
                this.Indices[i] = countsOfValidPoints[index];
            }

            return true;
        }

    }
}
