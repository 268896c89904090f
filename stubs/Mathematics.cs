// Stand-in for Unity.Mathematics.
namespace Unity.Mathematics
{
	public static class math
	{
		public static int max(int x, int y) => x > y ? x : y;
	}
}
