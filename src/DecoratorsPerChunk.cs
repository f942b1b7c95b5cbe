/*
 * Read-only pairing of a decorator with a count, both fixed by the constructor.
 */
using UnityEngine;

public class DecoratorsPerChunk
{
    public DecoratorsPerChunk(int count, IDecorator decorator)
    {
        Count = count;
        Decorator = decorator;
    }

    public int Count { get; private set; }
    public IDecorator Decorator { get; private set; }
}
