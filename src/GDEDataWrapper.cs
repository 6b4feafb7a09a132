using GameDataEditor;

/// <summary>
/// Base of the table wrappers: holds one generated GDE row and exposes it by id.
/// </summary>
public abstract class GDEDataWrapper<T> : GameDataManager.IDataWrapper where T : IGDEData
{
	protected T mGDEData;

	public void SetData(T data)
	{
		mGDEData = data;
	}

	/// <summary>
	/// Key of the row in its table; every wrapper overrides it with the row's id field.
	/// </summary>
	public virtual int Id
	{
		get
		{
			return -1;
		}
	}
}
