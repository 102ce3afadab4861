/*
 * Settings that FormRun saves between runs; they are user-scoped, so Save() writes them to the
 * user's own user.config rather than to App.config.
 */
using System.Configuration;

namespace PokerStarsBotClientv2.Properties
{
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// The folder that the last run was started on.
		/// </summary>
		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string HandhistoryDir
		{
			get { return (string)this["HandhistoryDir"]; }
			set { this["HandhistoryDir"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("0")]
		public decimal DelaySeconds
		{
			get { return (decimal)this["DelaySeconds"]; }
			set { this["DelaySeconds"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool DelayEnabled
		{
			get { return (bool)this["DelayEnabled"]; }
			set { this["DelayEnabled"] = value; }
		}
	}
}
