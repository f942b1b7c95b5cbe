/// <summary>
/// Empty marker attribute placed on TestBase.SetUp; it holds no data.
/// </summary>
public class SetUpAttribute : System.Attribute
{
}
