/*
 * Carrot crop that reuses the CropsBlock growth, placement and meshing, with its own atlas row and
 * drops. Its 4-entry arrays make GetStateIndex fold the eight metadata stages into four.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class CarrotBlock : CropsBlock
{
    private readonly Vector3[] _size =
    {
        new Vector3(0.9f, 0.22f, 0.9f),
        new Vector3(0.9f, 0.38f, 0.9f),
        new Vector3(0.9f, 0.55f, 0.9f),
        new Vector3(0.9f, 0.78f, 0.9f)
    };
    private readonly Vector3[] _centerOffset =
    {
        new Vector3(0, -0.39f, 0),
        new Vector3(0, -0.31f, 0),
        new Vector3(0, -0.225f, 0),
        new Vector3(0, -0.11f, 0)
    };
    private readonly Rect[] _textures = new Rect[4];

    public CarrotBlock(byte id) : base(id)
    {
    }

    protected override Vector3[] CenterOffset
    {
        get { return _centerOffset; }
    }

    protected override Vector3[] Size
    {
        get { return _size; }
    }

    protected override Rect[] Textures
    {
        get { return _textures; }
    }

    /// <summary>
    /// base.SetFaces fills this same array through the virtual Textures from row 5, so this loop
    /// must run after it to overwrite the entries with row 12, columns 8 to 11.
    /// </summary>
    public override void SetFaces(params byte[] tc)
    {
        base.SetFaces(tc);

        for (int i = 0; i < _textures.Length; i++)
        {
            _textures[i] = ConvertCoords(Atlas, (short)(8 + i), (short)12);
        }
    }

    public override List<ItemStack> GetDropBlocks(byte blockMetaData)
    {
        List<ItemStack> list = new List<ItemStack> {new ItemStack(IdDropped(blockMetaData), 1)};

        // At stage 7 a second stack of 0, 1 or 2 is added, since the int Random.Range excludes its
        // upper bound.
        if (blockMetaData == 7)
        {
            list.Add(new ItemStack(IdDropped(blockMetaData), (byte)Random.Range(0, 3)));
        }

        return list;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 166;
    }
}
