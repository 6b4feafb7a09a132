/// <summary>
/// A data-free game event; GameLevel redraws its friend marker when it is received.
/// </summary>
public class RefreshFriendIcon : CitrusFramework.CitrusGameEvent {

}
