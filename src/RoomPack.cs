/*
 * Describes a room with counts, rating and password fields, plus comparers for sorting room lists.
 * The entrance, rating and user comparers sort in descending order and break ties by
 * case-insensitive name. The name comparer ranks rooms by where a search key appears in the name.
 * Equals and GetHashCode use only Name, while CompareTo uses culture-sensitive name ordering.
 */
using System;
using System.Collections.Generic;

public class RoomPack : IComparable<RoomPack>
{
    public class RoomComparatorByEntranceCount : IComparer<RoomPack>
    {
        public int Compare(RoomPack o1, RoomPack o2)
        {
            //compare by entrances count:
            if (o1.EntrancesNumber > o2.EntrancesNumber) return -1;
            if (o1.EntrancesNumber < o2.EntrancesNumber) return 1;

            //compare by name:
            return string.Compare(o1.Name, o2.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
    
    public class RoomComparatorByRaiting : IComparer<RoomPack>
    {
        public int Compare(RoomPack o1, RoomPack o2)
        {
            //compare by rating:
            if (o1.Rating > o2.Rating) return -1;
            if (o1.Rating < o2.Rating) return 1;

            //compare by name:
            return string.Compare(o1.Name, o2.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
    
    public class RoomComparatorByUsers : IComparer<RoomPack>
    {
        public int Compare(RoomPack o1, RoomPack o2)
        {
            //compare by users count:
            if (o1.UserCount > o2.UserCount) return -1;
            if (o1.UserCount < o2.UserCount) return 1;

            //compare by name:
            return string.Compare(o1.Name, o2.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
    
    public class RoomComparatorByName : IComparer<RoomPack>
    {
        private readonly string _searchKey;
        
        public RoomComparatorByName(string searchKey)
        {
            this._searchKey = searchKey;
        }
        
        public int Compare(RoomPack o1, RoomPack o2)
        {
            // IndexOf returns -1 when the key is absent, so rooms without the key sort before
            // rooms with it. Among matches an earlier position comes first, so the key "cr" puts
            // "craft" (0) before "mycraft" (2).
            int keyIndex1 = o1.Name.IndexOf(_searchKey, StringComparison.OrdinalIgnoreCase);
            int keyIndex2 = o2.Name.IndexOf(_searchKey, StringComparison.OrdinalIgnoreCase);

            if (keyIndex1 > keyIndex2) return 1;
            if (keyIndex1 < keyIndex2) return -1;

            return string.Compare(o1.Name, o2.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
	
    public int EntrancesNumber { get; set; }
    public bool HasPassword { get; set; }
    public int Id { get; set; }
    public short MaxUserCount { get; set; }
    public string Name { get; set; }
    public string Password { get; set; }
    public int Rating { get; set; }
    public short UserCount { get; set; }
    public bool IsReadOnly { get; set; }

	public int CompareTo(RoomPack o)
	{
		// A null room sorts before this one.
		if (o == null) return 1;
		if (this == null) return -1;
		
		return Name.CompareTo(o.Name);
	}

    public override bool Equals(Object obj)
    {
        if (obj == null || !(obj is RoomPack)) return false;

        RoomPack roomPack = (RoomPack)obj;

        // Two rooms are equal when both names are null or the names match by ordinal,
        // case-sensitive comparison. Ids and counts are ignored.
        return (Name == null && roomPack.Name == null) || (Name != null && Name.Equals(roomPack.Name));
    }

	public override int GetHashCode() 
	{
		// Agrees with Equals: equal names give equal hashes, and a null name hashes to 0.
		return Name != null ? Name.GetHashCode() : 0;
	}
}
