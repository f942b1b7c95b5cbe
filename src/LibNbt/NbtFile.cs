/*
 * Wraps one chunk's root compound tag and answers path queries by building a TagQuery and handing
 * it to the root. The chunk's coordinates come from the integer xPos and zPos entries under Level,
 * fall back to zero when those entries are absent, and are cached after the first read.
 */
using System.IO;

using LibNbt.Queries;

using LibNbt.Tags;

namespace LibNbt
{
    ///<summary>
    ///Represents a single NBT file (Level File)
    ///</summary>
    public class NbtFile
    {

        public NbtCompound RootTag { get; set; }

        public NbtFile()
        {
            RootTag = new NbtCompound();
        }

        public NbtFile(NbtCompound rootTag)
        {
            RootTag = rootTag;
        }

        /// <summary>
        /// A missing zPos entry reads as 0 through the caught KeyNotFoundException; any other
        /// exception from the query propagates to the caller.
        /// </summary>
        private int ZPos
        {
            get
            {
                var r = 0;
                try
                {
                    r = Query<NbtInt>("//Level/zPos").Value;
                }
                catch (System.Collections.Generic.KeyNotFoundException) { }
                return r;
            }
        }

        /// <summary>
        /// Uses the same fallback as ZPos: an absent xPos reads as 0.
        /// </summary>
        private int XPos
        {
            get
            {
                var r = 0;
                try
                {
                    r = Query<NbtInt>("//Level/xPos").Value;
                }
                catch (System.Collections.Generic.KeyNotFoundException) { }
                return r;
            }
        }

        private Vector2i? _coords;
        public Vector2i Coords
        {
            get
            {
                // The value is computed once and cached, so later edits to xPos or zPos, or a new
                // RootTag, do not change what is returned.
                if (_coords == null)
                {
                    _coords = new Vector2i(XPos, ZPos);
                }
                return (Vector2i)_coords;
            }
        }

        public NbtTag Query(string query)
        {
            return Query<NbtTag>(query);
        }

        ///<summary>
        ///Queries the file for an NBT Tag of a specified type
        ///</summary>
        ///Query to search for
        public T Query<T>(string query) where T : NbtTag
        {
            var q = new TagQuery(query);
            return RootTag.Query<T>(q) ;
        }

        ///<summary>
        ///Askes whether a specified query returns a result
        ///</summary>
        public bool Contains<T>(string query) where T : NbtTag
        {
            // Any exception from the query makes this return false, not only a missing tag.
            try
            {
                Query<T>(query);
                return true;
            }
            catch { return false; }
        }

        public bool Contains(string query)
        {
            try
            {
                Query(query);
                return true;
            }
            catch { return false; }
        }
    }
}
