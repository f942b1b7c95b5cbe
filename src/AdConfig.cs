/*
 * Settings for one ad network: a weight, a location list and a Start–End pair. All are set once by
 * the constructor, and the list reference is shared with the caller.
 */
using System.Collections.Generic;

public class AdConfig
{
  public AdProvider AdNetworkName { get; private set; }

  public int Weight { get; private set; }

  public List<Location> Locations { get; private set; }

  public int Start { get; private set; }

  public int End { get; private set; }

  public AdConfig(AdProvider adNetworkName, int weight, List<Location> locations, int start, int end)
  {
    AdNetworkName = adNetworkName;
    Weight = weight;
    Locations = locations;
    Start = start;
    End = end;
  }
}
