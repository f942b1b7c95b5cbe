/*
 * A named tag holding other named tags, in the order they were added. Get and queries find a tag
 * by its name (the first one of that name) and throw KeyNotFoundException when none has it; Set
 * puts a tag in the place of the one of that name, or adds it. The payload is each tag written
 * whole (type id, name, payload), then a TAG_End byte.
 */
using System.Collections.Generic;
using System.IO;

using LibNbt.Queries;

namespace LibNbt.Tags
{
    public class NbtCompound : NbtTag
    {
        public NbtCompound()
            : this(string.Empty)
        {
        }

        public NbtCompound(string name)
            : this(name, new List<NbtTag>())
        {
        }

        public NbtCompound(string name, List<NbtTag> tags)
            : base(name)
        {
            Tags = tags;
        }

        public List<NbtTag> Tags { get; private set; }

        public override NbtTagType TagType { get { return NbtTagType.TAG_Compound; } }

        public T Get<T>(string name) where T : NbtTag
        {
            foreach (NbtTag tag in Tags)
            {
                if (tag.Name == name)
                {
                    return (T)tag;
                }
            }
            throw new KeyNotFoundException("No tag " + name + " in " + Name);
        }

        public void Set(string name, NbtTag tag)
        {
            tag.Name = name;
            int index = Tags.FindIndex(t => t.Name == name);
            if (index < 0)
            {
                Tags.Add(tag);
            }
            else
            {
                Tags[index] = tag;
            }
        }

        public override T Query<T>(TagQuery query)
        {
            TagQueryToken token = query.Next();
            if (token == null)
            {
                return (T)(NbtTag)this;
            }
            return Get<NbtTag>(token.Name).Query<T>(query);
        }

        internal override void ReadPayload(Stream stream)
        {
            Tags.Clear();
            NbtTagType tagType;
            while ((tagType = (NbtTagType)ReadBytes(stream, 1)[0]) != NbtTagType.TAG_End)
            {
                NbtTag tag = Create(tagType);
                tag.ReadTag(stream);
                Tags.Add(tag);
            }
        }

        internal override void WritePayload(Stream stream)
        {
            foreach (NbtTag tag in Tags)
            {
                tag.WriteTag(stream);
            }
            stream.WriteByte((byte)NbtTagType.TAG_End);
        }
    }
}
