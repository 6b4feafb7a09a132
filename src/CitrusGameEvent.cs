namespace CitrusFramework
{
	/// <summary>
	/// Base of every game event sent through CitrusEventManager.
	/// </summary>
	public class CitrusGameEvent
	{
		public CitrusGameEvent()
		{
		}
	}
}
