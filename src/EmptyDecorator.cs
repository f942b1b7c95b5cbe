/*
 * Decorator whose Decorate ignores all its arguments and changes nothing.
 */
using System;
using UnityEngine;

public class EmptyDecorator : IDecorator
{
    public void Decorate(BlockData[] blocks, byte[][] heights, byte[][] biomes, System.Random random, int blockX, int blockY, int blockZ)
    {
        // do nothing
    }
}
