using System.Collections.Generic;
using GameDataEditor;
using I2.Loc;

/// <summary>
/// Read-only view over one tutorial chapter (ids from 1) and its text steps.
/// </summary>
public class GameDataTutorial : GDEDataWrapper<GDETutorialData>
{
	/// <summary>
	/// One step's text, as I2 keys; the extra text is optional.
	/// </summary>
	public class TutorialStep
	{
		public string Text;
		public string ExtraText;

		public TutorialStep(string text, string extraText)
		{
			Text = text;
			ExtraText = extraText;
		}

		public string GetLocalizedText()
		{
			return ScriptLocalization.Get(Text);
		}

		public string GetLocalizedExtraText()
		{
			if (string.IsNullOrEmpty(ExtraText))
				return string.Empty;
			return ScriptLocalization.Get(ExtraText);
		}
	}

	private List<TutorialStep> mSteps;

	public GameDataTutorial()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	/// <summary>
	/// Steps in order; ExtraText is matched to Text by index.
	/// </summary>
	public List<TutorialStep> Steps
	{
		get
		{
			if (mSteps == null)
			{
				mSteps = new List<TutorialStep>();
				for (int i = 0; i < mGDEData.Text.Count; i++)
				{
					string extra = i < mGDEData.ExtraText.Count ? mGDEData.ExtraText[i] : string.Empty;
					mSteps.Add(new TutorialStep(mGDEData.Text[i], extra));
				}
			}
			return mSteps;
		}
	}
}
