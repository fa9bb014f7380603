/// <summary>
/// Lists music tracks by name, with values counting up from zero in declaration order.
/// </summary>
public enum BGM
{
	EndlessWinter_1 = 0,
	EndlessWinter_2,
	EW1_part1,
	EW1_part2,
	EW1_part3,
	EW2_part1,
	EW2_part2,
}
