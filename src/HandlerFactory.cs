/*
 * Decodes the answer text through the protocol given at construction and drops it when it does not
 * decode to a JSON object or its "error" reads non-zero. Otherwise it routes the answer's fields
 * by command type into UserStatusManager, UserItemManager and UserSocialManager. The static
 * readers GetString, GetLong and GetBytes let every branch treat a missing or null key as empty, 0
 * or an empty list instead of throwing. Command types without a case are decoded and checked, then
 * ignored.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Hands each server answer to the manager that keeps its data, by command type.
/// Answers with a non-zero "error" are only logged.
/// </summary>
public class HandlerFactory
{
	private ProtocolFactoryBase mProtocol;

	public HandlerFactory(ProtocolFactoryBase protocol)
	{
		mProtocol = protocol;
	}

	public ProtocolFactoryBase Protocol
	{
		get { return mProtocol; }
	}

	public void Handle(ProtocolMessage cmd, string text)
	{
		Dictionary<string, object> answer = mProtocol.Decode(text);
		if (answer == null)
		{
			GameDebug.Log("Network", cmd.Type.ToString(), "Bad answer: " + text);
			return;
		}

		// A missing or null "error" reads as 0, so an answer without that key counts as success.
		long error = GetLong(answer, "error");
		if (error != 0)
		{
			GameDebug.Log("Network", cmd.Type.ToString(), "Error " + error);
			return;
		}

		switch (cmd.Type)
		{
			// FetchUDID sets both ids; each setter skips an empty value, so a partial answer keeps
			// the id already stored.
			case CmdType.FetchUDID:
				SetUserId(answer);
				SetDeviceId(answer);
				break;
			case CmdType.FetchDID:
				SetDeviceId(answer);
				break;
			case CmdType.LinkFromSocial:
				SetUserId(answer);
				break;
			case CmdType.FetchUserInfo:
				// The icon arrives as a JSON array of bytes (UserStatusManager.GetIconData).
				string iconData = GetString(answer, "IconData");
				if (!string.IsNullOrEmpty(iconData))
					UserStatusManager.Instance.SetIcon(GetBytes(iconData));
				// ActiveTime is set whenever the key is present, even when its value is null and
				// reads as an empty string.
				if (answer.ContainsKey("ActiveTime"))
					UserStatusManager.Instance.SetActiveTime(GetString(answer, "ActiveTime"));
				break;
			case CmdType.FetchData:
				List<object> keys = answer.ContainsKey("ItemKeys") ? answer["ItemKeys"] as List<object> : null;
				List<object> values = answer.ContainsKey("ItemValues") ? answer["ItemValues"] as List<object> : null;
				// Items are replaced only when both lists are present; their lengths are not
				// compared here.
				if (keys != null && values != null)
					UserItemManager.Instance.SetAllItems(keys, values);
				break;
			case CmdType.FetchFriends:
			case CmdType.FetchUserDetails:
			case CmdType.FetchRecommendFriends:
				// The three friend commands share one path; a missing "Friends" still yields an
				// empty list, which is saved and used for the waiting ids.
				List<FriendInfo> friends = GetFriends(answer);
				UserSocialManager.Instance.SocialSave.SetFriendInfos(friends);
				UserSocialManager.Instance.SetWaitingFriendInfoIds(friends);
				break;
			case CmdType.FetchFriendsScore:
				UserSocialManager.Instance.SocialSave.SetFriendScores(GetString(answer, "LevelId"), GetScores(answer));
				break;
			case CmdType.FetchRank:
				UserSocialManager.Instance.SocialSave.SetWorldScores(GetString(answer, "LevelId"), GetScores(answer));
				break;
			default:
				break;
		}
	}

	// "Scores": [{UDID, Name, Score, Image}]
	static List<FriendScore> GetScores(Dictionary<string, object> answer)
	{
		List<FriendScore> scores = new List<FriendScore>();
		List<object> list = answer.ContainsKey("Scores") ? answer["Scores"] as List<object> : null;
		if (list == null)
			return scores;
		foreach (object item in list)
		{
			Dictionary<string, object> dic = item as Dictionary<string, object>;
			// Entries that are not JSON objects are skipped, so a bad entry shortens the list
			// instead of failing it.
			if (dic == null)
				continue;
			FriendScore score = new FriendScore();
			score.UDID = GetString(dic, "UDID");
			score.Name = GetString(dic, "Name");
			// Score stays a string: a number arrives as its ToString text, so 1200 becomes "1200".
			score.Score = GetString(dic, "Score");
			score.Image = GetString(dic, "Image");
			scores.Add(score);
		}
		return scores;
	}

	static void SetUserId(Dictionary<string, object> answer)
	{
		string udid = GetString(answer, "UDID");
		if (!string.IsNullOrEmpty(udid))
			UserStatusManager.Instance.SetCurrentUserId(udid);
	}

	static void SetDeviceId(Dictionary<string, object> answer)
	{
		string did = GetString(answer, "DID");
		if (!string.IsNullOrEmpty(did))
			UserStatusManager.Instance.SetDeviceID(did);
	}

	// "Friends": [{UDID, Name, IconData, Progress, TotalStar, ActiveTime}]
	static List<FriendInfo> GetFriends(Dictionary<string, object> answer)
	{
		List<FriendInfo> friends = new List<FriendInfo>();
		List<object> list = answer.ContainsKey("Friends") ? answer["Friends"] as List<object> : null;
		if (list == null)
			return friends;

		for (int i = 0; i < list.Count; ++i)
		{
			Dictionary<string, object> dic = list[i] as Dictionary<string, object>;
			if (dic == null)
				continue;
			FriendInfo info = new FriendInfo();
			info.UDID = GetString(dic, "UDID");
			info.Name = GetString(dic, "Name");
			info.Icon = GetBytes(GetString(dic, "IconData"));
			info.Progress = (int)GetLong(dic, "Progress");
			info.TotalStar = (int)GetLong(dic, "TotalStar");
			info.ActiveTime = GetString(dic, "ActiveTime");
			friends.Add(info);
		}
		return friends;
	}

	static string GetString(Dictionary<string, object> dic, string key)
	{
		object value;
		if (!dic.TryGetValue(key, out value) || value == null)
			return string.Empty;
		return value.ToString();
	}

	static long GetLong(Dictionary<string, object> dic, string key)
	{
		object value;
		if (!dic.TryGetValue(key, out value) || value == null)
			return 0;
		// MiniJSON gives whole numbers as long and others as double; a double is truncated (3.9
		// gives 3), and any other value is parsed from its text, unparseable text giving 0.
		if (value is long)
			return (long)value;
		if (value is double)
			return (long)(double)value;
		long result;
		return long.TryParse(value.ToString(), out result) ? result : 0;
	}

	// Icon data is a JSON array of bytes (UserStatusManager.GetIconData).
	static List<byte> GetBytes(string iconData)
	{
		List<byte> bytes = new List<byte>();
		// An empty string, or text that is not a JSON array, yields an empty list.
		List<object> list = string.IsNullOrEmpty(iconData) ? null : MiniJSON.Json.Deserialize(iconData) as List<object>;
		if (list != null)
		{
			for (int i = 0; i < list.Count; ++i)
				bytes.Add((byte)(long)list[i]);
		}
		return bytes;
	}
}
