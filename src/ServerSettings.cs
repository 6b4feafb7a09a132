using System;

/// <summary>
/// Server addresses. The URLs written in the code are the defaults; when the environment variable
/// GAME_SERVER_URL is set (for example "http://127.0.0.1:8686/"), its scheme, host and port replace
/// the written ones and the written path is kept.
/// </summary>
public static class ServerSettings
{
	public const string EnvName = "GAME_SERVER_URL";

	public static string Get(string writtenUrl)
	{
		string server = Environment.GetEnvironmentVariable(EnvName);
		if (string.IsNullOrEmpty(server))
			return writtenUrl;
		// PathAndQuery starts with '/'.
		return server.TrimEnd('/') + new Uri(writtenUrl).PathAndQuery;
	}
}
