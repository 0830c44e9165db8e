namespace Lucene.Net.Documents
{
	
	/// <summary> Provides information about what should be done with this Field
	/// 
	/// </summary>
	/// <seealso cref="FieldSelector">
	/// 
	/// </seealso>
    public enum FieldSelectorResult
    {
        /// <summary>Uninitialized</summary>
        INVALID,

        /// <summary>
        /// Enumerator Load, Field.Index(Store.YES) will be set
        /// Load this {@link Field}every time the {@link Document} is loaded, reading in the data as it is encounterd.
        /// {@link Document#GetField(String)} and {@link Document#GetFieldable(String)} should not return null.
        /// <p/>
        /// {@link Document#Add(Fieldable)} should be called by the Reader.
        /// </summary>
        LOAD,

        /// <summary>
        /// Enumerator Lazy, Field.Index(Store.YES) will be set
        /// Lazily load this {@link Field}.  This means the {@link Field} is valid, but it may not actually contain its data until
        /// invoked.  {@link Document#GetField(String)} SHOULD NOT BE USED.  {@link Document#GetFieldable(String)} is safe to use and should
        /// return a valid instance of a {@link Fieldable}.
        /// <p/>
        /// {@link Document#Add(Fieldable)} should be called by the Reader.
        /// </summary>
        LAZY_LOAD,

        /// <summary>Enumerator NoLoad, Field.Index(Store.YES) will be set
        /// Do not load the {@link Field}.  {@link Document#GetField(String)} and {@link Document#GetFieldable(String)} should return null.
        /// {@link Document#Add(Fieldable)} is not called.
        /// {@link Document#Add(Fieldable)} should not be called by the Reader.
        /// </summary>
        NO_LOAD,

        /// <summary>Enumerator LoadAndBreak Field.Index(Store.YES) will be set
        /// Load this field as in the {@link #LOAD} case, but immediately return from {@link Field} loading for the {@link Document}.  Thus, the
        /// Document may not have its complete set of Fields.  {@link Document#GetField(String)} and {@link Document#GetFieldable(String)} should
        /// both be valid for this {@link Field}
        /// {@link Document#Add(Fieldable)} should be called by the Reader.
        /// </summary>
        LOAD_AND_BREAK,

        /// <summary>Enumerator Size, Field.Index(Store.YES) will be set
        /// Expert: Load the size of this {@link Field} rather than its value.
        /// Size is measured as number of bytes required to store the field == bytes for a binary or any compressed value, and 2*chars for a String value.  
        /// The size is stored as a binary value, represented as an int in a byte[], with the higher order byte first in [0]
        /// {@link Document#GetField(String)} should not return null.
        /// <p/>
        /// {@link Document#Add(Fieldable)} should be called by the Reader.
        /// </summary>
        SIZE,

        /// <summary>Enumerator SizeAndBreak, Field.Index(Store.YES) will be set
        /// Expert: Load the size of this {@link Field} rather than its value.
        /// Size is measured as number of bytes required to store the field == bytes for a binary or any compressed value, and 2*chars for a String value.  
        /// The size is stored as a binary value, represented as an int in a byte[], with the higher order byte first in [0]
        /// {@link Document#GetField(String)} should not return null.
        /// <p/>
        /// {@link Document#Add(Fieldable)} should be called by the Reader.
        /// </summary>
        SIZE_AND_BREAK
    }
}
