/*
 * Hands out the next free numeric key for a dictionary keyed by uint, returning one more than the
 * largest key present, or 0 when it is empty. The largest key is computed lazily and cached. The
 * dictionary's insert and remove events keep the cache current: a larger inserted key raises it,
 * and removing the largest key drops it so the next request rescans.
 */
using System;
using System.Linq;

namespace CyteNo.TrendX.Collections.Extended
{
    // Summary:
    //     ID をキーとする辞書に対して、次に使用できる ID を提供します。
    //
    // Type parameters:
    //   T:
    //     辞書内の値の型
    internal sealed class ObservableDictionaryIdProvider<T>
    {

        #region Constructors

        // Summary:
        //     対象の辞書を指定して初期化します。
        //
        // Parameters:
        //   dictionary:
        //     ID を提供する対象の辞書。
        public ObservableDictionaryIdProvider(ObservableDictionary<uint, T> dictionary)
        {
            _dictionary = dictionary;
            _dictionary.Inserted += new EventHandler<ObservableDictionaryItemEventArgs<uint, T>>(dictionary_Inserted);
            _dictionary.Removed += new EventHandler<ObservableDictionaryItemEventArgs<uint, T>>(dictionary_Removed);
        }

        #endregion


        #region Public Members

        // Summary:
        //     次に使用できる ID を取得します。
        //
        // Returns:
        //     辞書が空の場合は 0、それ以外は最大の ID に 1 を加えた値。
        public uint GetNextId()
        {
            if (!_maxId.HasValue)
            {
                if (_dictionary.Count == 0)
                {
                    return 0u;
                }

                // Max scans every key, but only when nothing is cached; for keys {2, 7} it caches
                // 7, so the result is 8.
                _maxId = _dictionary.Max(pair => pair.Key);
            }

            return _maxId.Value + 1u;
        }

        #endregion


        #region Non-Public Members

        // Summary:
        //     アイテムが追加された時に、保持している最大の ID を更新します。
        private void dictionary_Inserted(object sender, ObservableDictionaryItemEventArgs<uint, T> e)
        {
            // Without a cached value there is nothing to raise, since the next GetNextId scans
            // anyway.
            if (_maxId.HasValue && e.Key > _maxId.Value)
            {
                _maxId = e.Key;
            }
        }

        // Summary:
        //     最大の ID を持つアイテムが削除された時に、保持している最大の ID を破棄します。
        private void dictionary_Removed(object sender, ObservableDictionaryItemEventArgs<uint, T> e)
        {
            // Removing a smaller key leaves the cached maximum valid. For {2, 7}, removing 7
            // clears the cache, and the next call rescans and returns 3.
            if (_maxId.HasValue && _maxId.Value == e.Key)
            {
                _maxId = null;
            }
        }

        // Field

        private readonly ObservableDictionary<uint, T> _dictionary;
        private uint? _maxId;

        #endregion
    }
}
