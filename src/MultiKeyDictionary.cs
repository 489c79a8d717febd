/*
 * Two-level dictionary where the outer indexer creates an empty inner dictionary on first access.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
  //Getter
  public new Dictionary<T2, T3> this[T1 key]
  {
    get
    {
      // Reading an absent key inserts it, so this getter never returns null.
      if (!ContainsKey(key))
      {
        Add(key, new Dictionary<T2, T3>());
      }

      Dictionary<T2, T3> result;
      TryGetValue(key, out result);

      return result;
    }
  }

  //Extra method used to check if contains its the key
  public bool ContainsKey(T1 key1, T2 key2)
  {
    Dictionary<T2, T3> result;
    TryGetValue(key1, out result);
    // An absent outer key returns false without adding an entry.
    if (result == null)
    {
      return false;
    }
    else
    {
      return result.ContainsKey(key2);
    }
  }
}
