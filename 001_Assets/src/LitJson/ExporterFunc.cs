/*
 * Delegates that write an object, either untyped or of type T, to a JsonWriter.
 */
namespace LitJson
{
	// Exporter delegate
	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
