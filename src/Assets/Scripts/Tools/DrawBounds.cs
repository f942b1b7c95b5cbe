/*
 * Draws the twelve edges of an axis-aligned box as debug lines, which show in the editor's scene
 * view for the given duration.
 */
using UnityEngine;

namespace Assets.Scripts.Tools
{
  public static class DrawBounds
  {
    /// <summary>
    /// Duration 0 shows the lines for one frame only, so callers must call this every frame to keep
    /// them visible.
    /// </summary>
    public static void ForDebug(Bounds bounds, Color color, float duration = 0)
    {
      // Bottom face at min.y, traced outward from the min corner.
      Debug.DrawLine(bounds.min, bounds.min + new Vector3(bounds.size.x, 0, 0), color, duration);
      Debug.DrawLine(bounds.min, bounds.min + new Vector3(0, 0, bounds.size.z), color, duration);      
      Debug.DrawLine(bounds.min + new Vector3(bounds.size.x, 0, 0), bounds.min + new Vector3(bounds.size.x, 0, bounds.size.z), color, duration); 
      Debug.DrawLine(bounds.min + new Vector3(0, 0, bounds.size.z), bounds.min + new Vector3(bounds.size.x, 0, bounds.size.z), color, duration);

      // Top face at max.y, traced back from the max corner.
      Debug.DrawLine(bounds.max, bounds.max - new Vector3(bounds.size.x, 0, 0), color, duration);
      Debug.DrawLine(bounds.max, bounds.max - new Vector3(0, 0, bounds.size.z), color, duration);      
      Debug.DrawLine(bounds.max - new Vector3(bounds.size.x, 0, 0), bounds.max - new Vector3(bounds.size.x, 0, bounds.size.z), color, duration); 
      Debug.DrawLine(bounds.max - new Vector3(0, 0, bounds.size.z), bounds.max - new Vector3(bounds.size.x, 0, bounds.size.z), color, duration);

      // Four vertical edges join each bottom corner to the top corner above it; for example, min
      // goes to (min.x, max.y, min.z).
      Debug.DrawLine(bounds.min, bounds.max - new Vector3(bounds.size.x, 0, bounds.size.z), color, duration);
      Debug.DrawLine(bounds.min + new Vector3(bounds.size.x, 0, 0), bounds.max - new Vector3(0, 0, bounds.size.z), color, duration);
      Debug.DrawLine(bounds.min + new Vector3(0, 0, bounds.size.z), bounds.max - new Vector3(bounds.size.x, 0, 0), color, duration);
      Debug.DrawLine(bounds.min + new Vector3(bounds.size.x, 0, bounds.size.z), bounds.max, color, duration);
    }
  }
}
