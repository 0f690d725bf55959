
/*
 * Undoable version of the self-keyed map: Add(value) gets the next uint id from a provider bound
 * to this dictionary and returns it.
 */
namespace CyteNo.TrendX.Collections.Extended {
    public class UndoableValueMap<T> : UndoableValueDictionary<uint, T> where T : new() {

        readonly ObservableDictionaryIdProvider<T> mMap;

        public UndoableValueMap() {
            mMap = new ObservableDictionaryIdProvider<T>(this);
        }

        public uint Add(T value) {
            // The id comes from the provider, so callers never pick keys.
            var key = mMap.GetNextId();
            Add(key, value);
            return key;
        }
    }
}
