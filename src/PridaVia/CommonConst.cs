/*
 * Named string constants, each set to its own field's name, for login details, form and update
 * flags, and language, voice and Bluetooth device values.
 */
using UnityEngine;

namespace PridaVia
{
	public static class CommonConst
	{
		public static string AppleId = "AppleId";
		public static string Mobile = "Mobile";
		public static string Pwd = "Pwd";

		public static string ShowDealForm = "ShowDealForm";
		public static string Authorization = "Authorization";
		public static string CancelUpdateTime = "CancelUpdateTime";

		public static string Language = "Language";
		public static string VoiceOn = "VoiceOn";
		public static string BleName = "BleName";
		public static string BleAddress = "BleAddress";
	}
}
