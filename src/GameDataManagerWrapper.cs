/// <summary>
/// The wrapper interface of GameDataManager's id-keyed tables.
/// </summary>
public partial class GameDataManager
{
	public interface IDataWrapper
	{
		int Id { get; }
	}
}
