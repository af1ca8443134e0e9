using System.Collections;
using System.Collections.Generic;


namespace DigitalRune.Collections
{
  /// <summary>
  /// Represents a set of values.
  /// </summary>
  /// <typeparam name="T">The type of the elements in the hash set.</typeparam>
  public class HashSetEx<T> : ICollection<T>
  {
    private readonly Dictionary<T, bool> _items;
    private bool _containsNull;


    /// <summary>
    /// Initializes a new instance of the <see cref="HashSetEx{T}"/> class that is empty and uses 
    /// the default <see cref="IEqualityComparer{T}"/>.
    /// </summary>
    public HashSetEx()
      : this(null, null)
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="HashSetEx{T}"/> class that is empty and uses 
    /// the given comparer (<see langword="null"/> for the default one).
    /// </summary>
    public HashSetEx(IEqualityComparer<T> comparer)
      : this(null, comparer)
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="HashSetEx{T}"/> class that uses the default 
    /// comparer and contains the elements of the given collection.
    /// </summary>
    public HashSetEx(IEnumerable<T> collection)
      : this(collection, null)
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="HashSetEx{T}"/> class that uses the given 
    /// comparer (<see langword="null"/> for the default one) and contains the elements of the 
    /// given collection.
    /// </summary>
    public HashSetEx(IEnumerable<T> collection, IEqualityComparer<T> comparer)
    {
      _items = new Dictionary<T, bool>(comparer ?? EqualityComparer<T>.Default);
      if (collection != null)
        foreach (T item in collection)
          Add(item);
    }


    /// <summary>
    /// Gets the number of elements in the set.
    /// </summary>
    public int Count
    {
      get { return _items.Count + (_containsNull ? 1 : 0); }
    }


    bool ICollection<T>.IsReadOnly
    {
      get { return false; }
    }


    /// <summary>
    /// Adds an element to the set.
    /// </summary>
    /// <returns><see langword="true"/> if it was added; <see langword="false"/> if it was there.</returns>
    public bool Add(T item)
    {
      if (item == null)
      {
        bool added = !_containsNull;
        _containsNull = true;
        return added;
      }

      return _items.TryAdd(item, true);
    }


    void ICollection<T>.Add(T item)
    {
      Add(item);
    }


    /// <summary>
    /// Removes all elements from the set.
    /// </summary>
    public void Clear()
    {
      _items.Clear();
      _containsNull = false;
    }


    /// <summary>
    /// Determines whether the set contains the element.
    /// </summary>
    public bool Contains(T item)
    {
      return (item == null) ? _containsNull : _items.ContainsKey(item);
    }


    /// <summary>
    /// Copies the elements of the set to an array, starting at the given index.
    /// </summary>
    public void CopyTo(T[] array, int arrayIndex)
    {
      foreach (T item in this)
        array[arrayIndex++] = item;
    }


    /// <summary>
    /// Removes the element from the set.
    /// </summary>
    /// <returns><see langword="true"/> if it was removed; otherwise <see langword="false"/>.</returns>
    public bool Remove(T item)
    {
      if (item == null)
      {
        bool removed = _containsNull;
        _containsNull = false;
        return removed;
      }

      return _items.Remove(item);
    }


    /// <summary>
    /// Returns an enumerator that iterates through the set.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
      if (_containsNull)
        yield return default(T);

      foreach (T item in _items.Keys)
        yield return item;
    }


    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
