
/*
 * Stores values under uint keys that it assigns itself: Add(value) takes the next id from a
 * provider bound to this dictionary and returns it.
 */
namespace CyteNo.TrendX.Collections.Extended {

    public class ObservableValueMap<T> : ObservableValueDictionary<uint, T> {

        readonly ObservableDictionaryIdProvider<T> mMap;

        public ObservableValueMap() {
            mMap = new ObservableDictionaryIdProvider<T>(this);
        }

        public uint Add(T value) {
            // The provider was built over this dictionary, so it picks the id.
            var key = mMap.GetNextId();
            Add(key, value);
            return key;
        }
    }
}
