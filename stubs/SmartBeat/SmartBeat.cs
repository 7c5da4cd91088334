// Stands in for the SmartBeat SDK (crash and error reports with breadcrumbs).
// There is no report service here: what the game hands over is written to the log and the call
// returns, so the caller goes on (Sys.assert relies on that). enable/disable switch the reports.
using System;

namespace SmartBeat
{
	public static class SmartBeat
	{
		public class ExtraData
		{
			public string key { get; set; }
			public string value { get; set; }
		}

		private static bool _enabled = true;

		public static void enable()
		{
			_enabled = true;
		}

		public static void disable()
		{
			_enabled = false;
		}

		public static void throwError(string message)
		{
			throwError(message, null);
		}

		public static void throwError(string message, ExtraData[] extraData)
		{
			if (!_enabled)
			{
				return;
			}
			string text = "SmartBeat error: " + message;
			if (extraData != null)
			{
				foreach (ExtraData data in extraData)
				{
					text += " [" + data.key + "=" + data.value + "]";
				}
			}
			Console.Error.WriteLine(text);
		}

		public static void leaveBreadcrumb(string breadcrumb)
		{
			if (!_enabled)
			{
				return;
			}
			Console.Error.WriteLine("SmartBeat breadcrumb: " + breadcrumb);
		}
	}
}
