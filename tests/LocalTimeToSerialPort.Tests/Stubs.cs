using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// Main writes to the one Console, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LocalTimeToSerialPort.Tests
{
	/// <summary>
	/// Runs Main as a user types it, and starts a far end on a pseudo-terminal with socat
	/// </summary>
	internal static class Stubs
	{
		public static int RunMain(out string sOutput, params string[] args)
		{
			TextWriter objOldOut = Console.Out;
			StringWriter objOut = new StringWriter();
			Console.SetOut(objOut);
			try
			{
				return Program.Main(args);
			}
			finally
			{
				Console.SetOut(objOldOut);
				sOutput = objOut.ToString();
			}
		}

		public static string NewFolder()
		{
			string sFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(sFolder);
			return sFolder;
		}

		public static string Board
		{
			get
			{
				string sFolder = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(sFolder, "stubs", "board.sh")))
				{
					sFolder = Path.GetDirectoryName(sFolder);
				}
				return Path.Combine(sFolder, "stubs", "board.sh");
			}
		}

		/// <summary>
		/// socat links sPort to a pseudo-terminal and runs the command sFarEnd on its far end
		/// </summary>
		public static Process StartFarEnd(string sPort, string sFarEnd)
		{
			ProcessStartInfo objStart = new ProcessStartInfo("socat");
			objStart.Arguments = "pty,raw,echo=0,link=" + sPort + " \"EXEC:" + sFarEnd + "\"";
			objStart.UseShellExecute = false;
			objStart.RedirectStandardError = true;
			Process objSocat = Process.Start(objStart);
			for (int i = 0; i < 50 && !File.Exists(sPort); i++)
			{
				Thread.Sleep(100);
			}
			return objSocat;
		}
	}
}
