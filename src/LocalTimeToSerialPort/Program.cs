/*
 * Runs the one command given on the command line and returns its exit code. "upload" passes a port
 * name and a file to CDataManager, prints its status text and returns its status code. "play" sets
 * CSoundManager's folder and returns 1 when AddToPlayList returns false. "about" shows the dialog
 * modally, and anything else prints usage and returns 2.
 */
using System;
using System.Windows.Forms;

namespace LocalTimeToSerialPort
{
	/// <summary>
	/// Start programu: jeden prikaz z prikazove radky
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// upload port soubor | play slozka prikaz | about
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length == 3 && args[0] == "upload")
			{
				using (CDataManager objDataManager = new CDataManager())
				{
					objDataManager.SetSerialPortName(args[1]);
					objDataManager.FileToUpload = args[2];
					UInt32 uStatus = objDataManager.UploadFile();
					Console.WriteLine(objDataManager.RetLastStatusCodeAsText());
					// The tests expect 0 on success and 1, 2, 4, 8 or 16 for the stage at which
					// the upload stopped.
					return (int)uStatus;
				}
			}

			if (args.Length == 3 && args[0] == "play")
			{
				using (CSoundManager objSoundManager = new CSoundManager())
				{
					objSoundManager.SoundFilesPath = args[1];
					if (!objSoundManager.AddToPlayList(args[2]))
					{
						Console.WriteLine("Není co přehrát.");
						return 1;
					}
					return 0;
				}
			}

			if (args.Length == 1 && args[0] == "about")
			{
				using (FormAbout objFormAbout = new FormAbout())
				{
					objFormAbout.ShowDialog();
				}
				return 0;
			}

			Console.WriteLine("Použití: LocalTimeToSerialPort upload <port> <soubor> | play <složka> <příkaz> | about");
			return 2;
		}
	}
}
