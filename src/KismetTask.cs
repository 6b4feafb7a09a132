/// <summary>
/// Base task tracked by static Kismet counters: Start raises the active count, runs the optional
/// kick-start callback and marks Work, and FireFinishEvent lowers both counts, runs the completion
/// callback and marks Done.
/// </summary>
public class KismetTask
{
	public KismetTask()
	{
		// A task that is never finished stays in this count.
		Kismet.AllTweenNum++;
		this.Name = string.Empty;
		this.Done = false;
		this.Work = false;
	}

	public virtual bool Update()
	{
		return true;
	}

	public virtual void Start()
	{
		Kismet.ActiveTween++;
		Kismet.LogTween(this, "Start()", new object[0]);
		if (this.mOnKickStart != null)
		{
			this.mOnKickStart();
		}
		this.Done = false;
		this.Work = true;
	}

	public virtual bool FireFinishEvent()
	{
		Kismet.ActiveTween--;
		Kismet.AllTweenNum--;
		Kismet.LogTween(this, "FireFinishEvent()", new object[0]);
		if (this.mOnCompleted != null)
		{
			this.mOnCompleted();
		}
		this.Work = false;
		this.Done = true;
		return true;
	}

	public string Name { get; set; }

	public bool Done { get; set; }

	public bool Work { get; set; }

	/// <summary>
	/// Returns this so both callback setters can be chained.
	/// </summary>
	public KismetTask OnKickStart(KismetTaskEvent evt)
	{
		this.mOnKickStart = evt;
		return this;
	}

	public KismetTask OnCompleted(KismetTaskEvent evt)
	{
		this.mOnCompleted = evt;
		return this;
	}

	protected KismetTaskEvent mOnKickStart;

	protected KismetTaskEvent mOnCompleted;
}
