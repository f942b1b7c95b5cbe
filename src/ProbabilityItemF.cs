/// <summary>
/// Pairs an item of any type with a float probability value.
/// </summary>
public struct ProbabilityItemF<T>
{
	public T Item;

	public float Probability;
}
