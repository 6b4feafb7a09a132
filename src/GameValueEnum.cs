/// <summary>
/// Ids of the claw machine values in the game value table (read through GameValueManager).
/// </summary>
public enum GameValueEnum
{
	/// <summary>Minutes between two free claws.</summary>
	ClawMachine = 81,
	/// <summary>Free claws per day.</summary>
	ClawMachineMaxCount = 82,
}
