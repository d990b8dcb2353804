// Wave.Utils: the installer log that the custom action steps write to.
using System;
using System.IO;

namespace Wave.Utils
{
	public enum TraceLevel
	{
		Info,
		Warn,
		Error
	}

	public class Log
	{
		private static StreamWriter writer;
		private static TraceLevel threshold = TraceLevel.Info;
		private static readonly object sync = new object();

		/// <summary>
		/// Opens the log file; each later line at or above level is written to it.
		/// </summary>
		public static void Init(TraceLevel level, string file, bool append)
		{
			lock (sync)
			{
				Uninit();
				threshold = level;
				writer = new StreamWriter(file, append);
				writer.AutoFlush = true;
			}
		}

		public static void Uninit()
		{
			lock (sync)
			{
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
			}
		}

		public static void Info(string format, params object[] args)
		{
			Write(TraceLevel.Info, format, args);
		}

		public static void Warn(string text)
		{
			Write(TraceLevel.Warn, text, null);
		}

		public static void Error(string format, params object[] args)
		{
			Write(TraceLevel.Error, format, args);
		}

		private static void Write(TraceLevel level, string format, object[] args)
		{
			lock (sync)
			{
				if (writer == null || level < threshold)
				{
					return;
				}
				string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
				writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} {2}", DateTime.Now, level.ToString().ToUpper(), text);
			}
		}
	}

	/// <summary>
	/// Logs the entry of a block when created and its exit when disposed.
	/// </summary>
	public class EnterBlock : IDisposable
	{
		private readonly string name;

		public EnterBlock(string name)
		{
			this.name = name;
			Log.Info("Enter " + name);
		}

		public void Dispose()
		{
			Log.Info("Exit " + name);
		}
	}
}
