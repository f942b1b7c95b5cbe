/*
 * Holds a name and the TagQuery it belongs to, both set only from inside the library.
 */
namespace LibNbt.Queries
{
    public class TagQueryToken
    {
        public TagQueryToken()
        {

        }

        public TagQuery Query { get; internal set; }
        public string Name { get; internal set; }
    }
}
