/// <summary>
/// Pairs an item of any type with an integer probability value.
/// </summary>
public struct ProbabilityItemI<T>
{
	public T Item;

	public int Probability;
}
