/// <summary>
/// The start of the game: registers the scenes the scripts load by name and runs the host loop.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
