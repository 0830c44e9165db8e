using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Utility
{
/// <summary>
/// Immutable builder for hash codes. Each And or AndEach returns a new value, so calls have to be
/// chained and their results kept.
/// </summary>
public struct HashCode {
	private readonly int value;

	private HashCode(int value) {
		this.value = value;
	}

	public static implicit operator int(HashCode hashCode) {
		return hashCode.value;
	}

	public static HashCode Of<T>(T item) {
		return new HashCode(GetHashCode(item));
	}

	public HashCode And<T>(T item) {
		return new HashCode(CombineHashCodes(value, GetHashCode(item)));
	}

	public HashCode AndEach<T>(IEnumerable<T> items) {
		// Treat null enumerators as a special case to prevent
		// unintentionally changing the hash when calling this method
		// with a null reference or with an empty enumerable.
		if (items == null) {
			return this;
		}

		// An empty sequence hashes to 0, but is still combined, so it changes the hash where null
		// does not.
		int itemsHash = items.Any() ? items.Select(GetHashCode<T>).Aggregate(CombineHashCodes) : 0;
		return new HashCode(CombineHashCodes(value, itemsHash));
	}

	private static int CombineHashCodes(int h1, int h2) {
		unchecked {
			// Code copied from System.Tuple a good way to combine hashes.
			return ((h1 << 5) + h1) ^ h2;
		}
	}

	private static int GetHashCode<T>(T item) {
		// Null items hash to 0, so null and any item whose own hash is 0 give the same result.
		return item != null ? item.GetHashCode() : 0;
	}
}
}
