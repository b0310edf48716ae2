/*
 * Delegates converting an input: untyped internal, generic TJson-to-TValue public.
 */
namespace LitJson
{
    internal delegate object ImporterFunc( object input );
    public delegate TValue ImporterFunc<TJson,TValue>( TJson input );
}
