/// <summary>
/// Plain data holder for advertising ids plus size and margin arrays; it has no logic.
/// </summary>
public class MicrosoftAdvertising
{
  public string   BannerApplicationId;
  public string   FullApplicationId;
  public string   BannerId;
  public string   FullscreenId;
  public double[] Size;
  public double[] Margin;
}
