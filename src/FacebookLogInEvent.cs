/*
 * Declares a CitrusGameEvent subclass with no fields, so only its type carries meaning.
 */
using CitrusFramework;

public class FacebookLogInEvent : CitrusGameEvent {
	public FacebookLogInEvent()
	{
	}
}
