/// <summary>
/// Extension that maps Left to -1, Right to 1 and any other direction to 0.
/// </summary>
public static class DirectionHelper {
	public static int GetSign(this Ninja.Direction d) {
		switch (d) {
			case Ninja.Direction.Left:
				return -1;
			case Ninja.Direction.Right:
				return 1;
			default:
				return 0;
		}
	}
}
