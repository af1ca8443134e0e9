using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DigitalRune.Collections;


namespace System.Collections.Generic
{
  /// <summary>
  /// Represents a set of values (see also <see cref="HashSetEx{T}"/>).
  /// </summary>
  /// <typeparam name="T">The type of the elements in the hash set.</typeparam>
  /// <remarks>
  /// <para>
  /// <strong>Notes to Inheritors:</strong> This class derived from <see cref="HashSetEx{T}"/>. See 
  /// the documentation of this class for a documentation about the members of this class.
  /// </para>
  /// </remarks>
  [SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers", Justification = "DigitalRune members provide strongly typed implementation.")]
  [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Collections.")]
  public class HashSet<T> : HashSetEx<T>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="HashSet{T}"/> class that is empty and uses the 
    /// default <see cref="IEqualityComparer{T}"/> for the set type.
    /// </summary>
    public HashSet()
      : base()
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="HashSet{T}"/> class that is empty and uses the 
    /// specified <see cref="IEqualityComparer{T}"/> object for the set type.
    /// </summary>
    /// <param name="comparer">
    /// The <see cref="IEqualityComparer{T}"/> implementation to use when comparing values in the 
    /// set, or <see langword="null"/> to use the default <see cref="IEqualityComparer{T}"/> 
    /// implementation for the set type.
    /// </param>
    public HashSet(IEqualityComparer<T> comparer)
      : base(comparer)
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="HashSet{T}"/> class that uses the default 
    /// <see cref="IEqualityComparer{T}"/>, contains elements copied from the specified collection, 
    /// and has sufficient capacity to accommodate the number of elements copied.
    /// </summary>
    /// <param name="collection">
    /// The collection whose elements are copied to the new HashSet.
    /// </param>
    public HashSet(IEnumerable<T> collection)
      : base(collection)
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="HashSet{T}"/> class that uses a specified 
    /// <see cref="IEqualityComparer{T}"/>, contains elements copied from the specified collection, 
    /// and has sufficient capacity to accommodate the number of elements copied.
    /// </summary>
    /// <param name="collection">The collection whose elements are copied to the new set.</param>
    /// <param name="comparer">
    /// The <see cref="IEqualityComparer{T}"/> implementation to use when comparing values in the 
    /// set, or <see langword="null"/> to use the default <see cref="IEqualityComparer{T}"/> 
    /// implementation for the set type.
    /// </param>
    public HashSet(IEnumerable<T> collection, IEqualityComparer<T> comparer)
      : base(collection, comparer)
    {
    }
  }
}
