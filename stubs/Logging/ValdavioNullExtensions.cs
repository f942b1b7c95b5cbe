// Stand-in for the outside helper library's Valdavio null check: IsNull is true for a null reference
// and for an engine object that has been destroyed.
namespace Valdavio
{
	public static class NullExtensions
	{
		public static bool IsNull(this object obj)
		{
			var engineObject = obj as UnityEngine.Object;
			return ReferenceEquals(obj, null) || (!ReferenceEquals(engineObject, null) && engineObject == null);
		}
	}
}
