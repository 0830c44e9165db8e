/*
 * Internal set of five context conditions: in array, in object, not a property, property, and
 * value.
 */
namespace LitJson
{
	internal enum Condition {
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
