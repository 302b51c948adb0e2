// Stand-in for the Unity engine's Social API (Game Center on the device): no local user is ever
// signed in here, so progress reports are refused.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
	}
	public interface ILocalUser
	{
		bool authenticated { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value) { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser { public bool authenticated { get { return false; } } }
		static readonly LocalUser user = new LocalUser();
		public static SocialPlatforms.ILocalUser localUser { get { return user; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
	}
}
