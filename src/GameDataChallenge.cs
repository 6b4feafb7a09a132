/*
 * Each property reads the same-named field of the challenge row held by the GDEDataWrapper base,
 * so values change only when that row does; nothing is cached or converted.
 */
using System.Collections.Generic;
using GameDataEditor;

/// <summary>
/// Read-only view over one challenge type.
/// </summary>
public class GameDataChallenge : GDEDataWrapper<GDEChallengeData>
{
	public GameDataChallenge()
	{
	}

	public override int Id
	{
		get
		{
			return mGDEData.Id;
		}
	}

	public string Name
	{
		get
		{
			return mGDEData.Name;
		}
	}

	public int Limit
	{
		get
		{
			return mGDEData.Limit;
		}
	}

	public int Promote
	{
		get
		{
			return mGDEData.Promote;
		}
	}

	public List<int> PetId
	{
		get
		{
			return mGDEData.PetId;
		}
	}

	public int Unlock
	{
		get
		{
			return mGDEData.Unlock;
		}
	}
}
