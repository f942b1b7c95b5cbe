/// <summary>
/// Empty attribute class; applying it adds no data to a type.
/// </summary>
public class TestFixtureAttribute : System.Attribute
{
}
