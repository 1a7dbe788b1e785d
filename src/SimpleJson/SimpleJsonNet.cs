/*
 * Declares the pluggable strategy contract for converting objects to and from JSON, plus delegate
 * types for getting and setting member values and loading per-type member maps.
 */
namespace SimpleJson
{
    public interface IJsonSerializerStrategy
    {
        bool SerializeNonPrimitiveObject( object input, out object output );
        object DeserializeObject( object value, System.Type type );
    }

    namespace Reflection
    {
        public delegate object GetHandler( object source );
        public delegate void SetHandler( object source, object value );
        public delegate void MemberMapLoader( System.Type type, SafeDictionary<string, CacheResolver.MemberMap> memberMaps );
    }
}
