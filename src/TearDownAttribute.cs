/// <summary>
/// Empty marker attribute placed on TestBase.TearDown; it holds no data.
/// </summary>
public class TearDownAttribute : System.Attribute
{
}
