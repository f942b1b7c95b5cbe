/// <summary>
/// Describes one ad placement: its type and enabled flag, plus the banner pivot, X/Y position,
/// banner type and refresh frequency. The two-argument constructor leaves everything else at
/// defaults. The full constructor chains to it first. Only Parent and ReserveParent can be changed
/// after construction.
/// </summary>
public class Location
{
  public AdPivot AdPivot { get; private set; }

  public int RefreshFrequency { get; private set; }

  public Parent ReserveParent { get; set; }

  public AdBannerType BannerType { get; private set; }

  public bool Enabled { get; private set; }

  public LocationType LocationType { get; private set; }

  public Parent Parent { get; set; }

  public int X { get; private set; }

  public int Y { get; private set; }


  public Location(LocationType locationType, bool enabled,
                  int x, int y,
                  Parent parent, AdBannerType bannerType, AdPivot adPivot, int refreshFrequency, Parent reserveParent)
    :this(locationType, enabled)
  {
    AdPivot         = adPivot;
    RefreshFrequency = refreshFrequency;
    ReserveParent    = reserveParent;

    BannerType = bannerType;
    Parent = parent;
    X = x;
    Y = y;
  }

  public Location(LocationType locationType, bool enabled)
  {
    Enabled      = enabled;
    LocationType = locationType;
  }
}
