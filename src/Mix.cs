using System.Collections;

namespace iPhone.Utils
{
	/// <summary>
	/// A comparer that answers at random: Array.Sort with it shuffles.
	/// </summary>
	public class Mix : IComparer
	{
		public int Compare(object x, object y)
		{
			return UnityEngine.Random.Range(-1, 2);
		}
	}
}
