/*
 * Sends System.Diagnostics trace output to the add-in SDK logger and ignores its reply. Every
 * overload funnels into Write(string). Objects become an optional "category:" prefix plus either
 * the exception message and stack trace, or ToString.
 */
using System;
using System.Diagnostics;

namespace QuataVik
{
	internal class PluginTraceListener : TraceListener
	{
		public override void Write(string message)
		{
            Globals.ThisAddIn.SDKAdapter.WriteInLogger(message, (WriteInLogAnswer answer) => {}); 
		}

		public override void WriteLine(string message)
		{
			Write(message + Environment.NewLine);
		}

		public override void WriteLine(object value)
		{
			Write(value, "");
		}

		public override void Write(object o, string category)
		{
			string message = string.Empty;
			if (!string.IsNullOrEmpty(category))
			{
				message = category + ":";
			}
			if (o is Exception)
			{
				Exception ex = (Exception)o;
				message += "【Exception】" + Environment.NewLine;
				message = message + ex.Message + Environment.NewLine;
				message += ex.StackTrace;
			}
			else if (o != null)
			{
				message += o.ToString();
			}
			// Goes through WriteLine so each object entry ends with a newline. A null object with
			// no category logs only a newline.
			WriteLine(message);
		}
	}
}
