/*
 * Holds spawn entries in insertion order, together with a weight map and a running weight total.
 * It picks entries either uniformly or by weight. Add and Clear keep the list, map and total in
 * step, which the weighted pick relies on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Tools;

public class SpawnList : IEnumerable
{
    private readonly List<SpawnListEntry> _entries;
    private readonly Dictionary<SpawnListEntry, int> _weights;
    public int TotalWeight { get; private set; }

    public Dictionary<SpawnListEntry, int> Weights
    {
        get { return this._weights; }
    }

    public SpawnList()
    {
        this._entries = new List<SpawnListEntry>();
        this._weights = new Dictionary<SpawnListEntry, int>();
        this.TotalWeight = 0;
    }

    public void Add(SpawnListEntry entry)
    {
        // Dictionary.Add throws on the same entry instance added twice before the total or list
        // change, so a duplicate leaves all three consistent.
        this._weights.Add(entry, entry.ItemWeight);
        this.TotalWeight += entry.ItemWeight;
        this._entries.Add(entry);
    }

    public void Clear()
    {
        this._entries.Clear();
        this._weights.Clear();
        this.TotalWeight = 0;
    }

    public IEnumerator GetEnumerator()
    {
        return _entries.GetEnumerator();
    }

    public SpawnListEntry GetRandomItem(Random rnd)
    {
        return _entries.GetRandomItem(rnd);
    }

    public SpawnListEntry GetRandomItem()
    {
        return _entries.GetRandomItem();
    }

    /// <summary>
    /// Draws r in [0, TotalWeight) and walks the entries, subtracting each weight until r falls
    /// under one. With weights 25, 35, 25 and r = 70, it skips 25 (45 left), skips 35 (10 left) and
    /// returns the third entry. An empty list draws 0 and reaches the throw.
    /// </summary>
    public SpawnListEntry GetRandomItemWeighted(Random rnd)
    {
        int random = rnd.Next(this.TotalWeight);
        for (int i = 0; i < this._entries.Count; i++)
        {
            if (random < this.Weights[this._entries[i]])
            {
                return this._entries[i];
            }
            random -= this.Weights[this._entries[i]];
        }
        throw new ArgumentException("Weights or Entries lists are incorrect");
    }
}
