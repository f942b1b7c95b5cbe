/*
 * Bit flags for cube faces with one bit each, so faces combine: Front|Top = 17.
 */
using System;

[Flags]
public enum CubeFaceMask
{
    Front  = 1 << 0,
    Back   = 1 << 1,
    Right  = 1 << 2,
    Left   = 1 << 3,
    Top    = 1 << 4,
    Bottom = 1 << 5
}
