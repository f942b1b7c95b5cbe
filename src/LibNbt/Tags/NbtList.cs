/*
 * A named list of unnamed tags that are all of one type. The payload is the element type id, a
 * big-endian int count, then each element's payload alone. A list made without a type takes the
 * type of its first element when written; an element of another type is refused.
 */
using System.Collections.Generic;
using System.IO;

namespace LibNbt.Tags
{
    public class NbtList : NbtTag
    {
        private NbtTagType _listType;

        public NbtList(string name)
            : this(name, new List<NbtTag>(), NbtTagType.TAG_End)
        {
        }

        public NbtList(string name, List<NbtTag> tags, NbtTagType listType)
            : base(name)
        {
            Tags = tags;
            _listType = listType;
        }

        public List<NbtTag> Tags { get; private set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_List; } }

        internal override void ReadPayload(Stream stream)
        {
            _listType = (NbtTagType)ReadBytes(stream, 1)[0];
            int count = ReadInt(stream);
            Tags.Clear();
            for (int i = 0; i < count; i++)
            {
                NbtTag tag = Create(_listType);
                tag.ReadPayload(stream);
                Tags.Add(tag);
            }
        }

        internal override void WritePayload(Stream stream)
        {
            if (_listType == NbtTagType.TAG_End && Tags.Count > 0)
            {
                _listType = Tags[0].TagType;
            }
            stream.WriteByte((byte)_listType);
            WriteInt(Tags.Count, stream);
            foreach (NbtTag tag in Tags)
            {
                if (tag.TagType != _listType)
                {
                    throw new InvalidDataException("A " + tag.TagType + " in the " + _listType + " list " + Name);
                }
                tag.WritePayload(stream);
            }
        }
    }
}
