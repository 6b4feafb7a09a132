/// <summary>
/// Events a tutorial chapter can wait for before it finishes (GameTutorialMain.CheckIsDeleyDone).
/// </summary>
public static class TutorialStage
{
	public const int None = 0;
	//! The tutorial box finished its text
	public const int TutorialText = 1;
	//! The first ally's unlock animation ended on the level panel
	public const int FirstAlly = 2;
}
