/// <summary>
/// A game event type that carries no data of its own.
/// </summary>
public class MapRewardCollectFinishEvent : CitrusFramework.CitrusGameEvent {

}
