/*
 * A crop with four growth stages; each stage has its own box, center offset and texture, which
 * CropsBlock reads through the overridden arrays. The drop list always holds one item of id 168.
 * When metadata is 7 it adds a second stack of id 168 built with Random.Range(0, 3). With a 2 in
 * 100 chance it also adds one item of id 170.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotatoBlock : CropsBlock
{
    private readonly Vector3[] _size = new Vector3[4]
    {
        new Vector3(0.9f, 0.22f, 0.9f),
        new Vector3(0.9f, 0.38f, 0.9f),
        new Vector3(0.9f, 0.55f, 0.9f),
        new Vector3(0.9f, 0.95f, 0.9f)
    };

    /// <summary>
    /// Each offset is -0.5 plus half that stage's height, so every stage stands on the cell floor;
    /// for example, -0.5 + 0.22 / 2 = -0.39.
    /// </summary>
    private readonly Vector3[] _centerOffset = new Vector3[4]
    {
        new Vector3(0f, -0.39f, 0f),
        new Vector3(0f, -0.31f, 0f),
        new Vector3(0f, -0.225f, 0f),
        new Vector3(0f, -0.025f, 0f)
    };

    private readonly Rect[] _textures = new Rect[4];

    protected override Vector3[] CenterOffset => _centerOffset;

    protected override Vector3[] Size => _size;

    protected override Rect[] Textures => _textures;

    public PotatoBlock(byte id)
        : base(id)
    {
    }

    public override void SetFaces(params byte[] tc)
    {
        base.SetFaces(tc);
        // Stages 0 to 2 take atlas coordinates (8, 12), (9, 12) and (10, 12), and the last stage
        // takes (12, 12). The Textures property returns _textures itself, so these writes fill
        // that array.
        for (int i = 0; i < _textures.Length - 1; i++)
        {
            ref Rect reference = ref Textures[i];
            reference = ConvertCoords(Atlas, (short)(8 + i), 12);
        }
        ref Rect reference2 = ref Textures[_textures.Length - 1];
        reference2 = ConvertCoords(Atlas, 12, 12);
    }

    public override List<ItemStack> GetDropBlocks(byte blockMetaData)
    {
        List<ItemStack> list;
        List<ItemStack> obj = new List<ItemStack>
        {
            new ItemStack(IdDropped(blockMetaData))
        };
        list = obj;
        if (blockMetaData == 7)
        {
            list.Add(new ItemStack(IdDropped(blockMetaData), (byte)Random.Range(0, 3)));
        }
        if (Random.Range(0, 100) < 2)
        {
            list.Add(new ItemStack(170));
        }
        return list;
    }

    public override byte IdDropped(byte blockMetaData)
    {
        return 168;
    }
}
