/// <summary>
/// Empty attribute class with no members or constructor arguments to set.
/// </summary>
public class TestAttribute : System.Attribute
{
}
