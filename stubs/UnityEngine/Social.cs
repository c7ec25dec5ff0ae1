// Stands in for Unity's Social API and UnityEngine.SocialPlatforms; the default platform is local and signed out.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser : ILocalUser
	{
		public string userName { get; set; } = "";
		public string id { get; set; } = "";
		public Texture2D image { get; set; }
		public bool authenticated { get; set; }
	}

	public class Local : ISocialPlatform
	{
		public ILocalUser localUser { get; } = new LocalUser();
		public void ShowAchievementsUI() { }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform _active;
		/// <summary>The platform in use; setting null brings back a fresh local one.</summary>
		public static ISocialPlatform Active { get => _active ??= new SocialPlatforms.Impl.Local(); set => _active = value; }
		public static ILocalUser localUser => Active.localUser;
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	}
}
