using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3>
: Dictionary<T1, Dictionary<T2, T3>>
{
  // The item indexer
  public Dictionary<T2, T3> this[T1 key]
  {
    // Reading a missing first key adds an empty inner dictionary. Use ContainsKey(key1, key2) to
    // test without adding.
    get
    {
      if (!base.ContainsKey(key))
        base.Add(key, new Dictionary<T2, T3>());

      Dictionary<T2, T3> vals;

      base.TryGetValue(key, out vals);

      return vals;
    }
  }

  // Check to see
  // if both keys exist
  public bool ContainsKey(T1 key1, T2 key2)
  {
    Dictionary<T2, T3> val;
    // A missing first key leaves val null, and this check never adds one.
    base.TryGetValue(key1, out val);

    // If first key is not there
    if (val == null)
      return false;

    // Now return wether 
    // dictionary contains second key item
    return val.ContainsKey(key2);
  }
}
