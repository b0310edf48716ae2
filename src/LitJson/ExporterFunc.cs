/*
 * Delegates writing an object to a JsonWriter: untyped internal, generic public.
 */
namespace LitJson
{
    internal delegate void ExporterFunc( object obj, JsonWriter writer );
    public delegate void ExporterFunc<T>( T obj, JsonWriter writer );
}
