/*
 * Runs the upload command against train files written into a fresh temp folder for each test.
 * Where a port must work, socat provides a pseudo-terminal whose far end is the board script, a
 * sed that answers NAK, or a silent sleep. The exit code and printed text show at which stage the
 * upload stopped.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Xunit;

namespace LocalTimeToSerialPort.Tests
{
	public class UploadTests
	{
		private readonly string msFolder = Stubs.NewFolder();

		/// <summary>
		/// Always writes train.txt, so each test writes only one file. xUnit creates a new
		/// instance, and so a new folder, for each test.
		/// </summary>
		private string WriteTrainFile(params string[] asLines)
		{
			string sFile = Path.Combine(this.msFolder, "train.txt");
			File.WriteAllLines(sFile, asLines);
			return sFile;
		}

		[Fact]
		public void UploadSendsTheFourLinesToTheBoard()
		{
			// 64 x's plus 36 characters make a 100-character second line, which the board must
			// receive as one WDPB of 64 characters and one of 36.
			string sText = new string('x', 64) + "Praha hl.n. - Brno, zpozdeni 5 minut";
			string sFile = this.WriteTrainFile("R 1234", sText, "14:35", "Nastupte prosim");
			string sPort = Path.Combine(this.msFolder, "ttyBoard");
			var objBoard = Stubs.StartFarEnd(sPort, Stubs.Board);

			BlockingCollection<string> asReceived = new BlockingCollection<string>();
			objBoard.ErrorDataReceived += (sender, e) => asReceived.Add(e.Data);
			objBoard.BeginErrorReadLine();

			string sOutput;
			int iExit = Stubs.RunMain(out sOutput, "upload", sPort, sFile);
			string sLine;
			string sReceived = "";
			// Collects stderr lines until the last one is WDEND, or until no line arrives for 5 s,
			// so a silent board ends the loop instead of hanging it.
			while (sReceived.EndsWith("WDEND\n") == false && asReceived.TryTake(out sLine, 5000))
			{
				sReceived = sReceived + sLine + "\n";
			}
			objBoard.Kill();

			Assert.Equal(0, iExit);
			Assert.Contains("Nahrání dat proběhlo úspěšně.", sOutput);
			Assert.Equal("WDPA R 1234\nWDPB " + sText.Substring(0, 64) + "\nWDPB " + sText.Substring(64)
				+ "\nWDPC 14:35\nWDPD Nastupte prosim\nWDEND\n", sReceived);
		}

		[Fact]
		public void FileWithThreeLinesCannotBeRead()
		{
			string sFile = this.WriteTrainFile("R 1234", "text", "14:35");

			string sOutput;
			Assert.Equal(1, Stubs.RunMain(out sOutput, "upload", "ttyNone", sFile));
			Assert.Contains("Nelze číst ze souboru.", sOutput);
		}

		[Fact]
		public void MissingFileCannotBeReadAndTellsWhy()
		{
			string sFile = Path.Combine(this.msFolder, "missing.txt");

			string sOutput;
			Assert.Equal(1, Stubs.RunMain(out sOutput, "upload", "ttyNone", sFile));
			Assert.StartsWith("Nelze číst ze souboru.\r\nDoplňující informace: ", sOutput);
			Assert.Contains("missing.txt", sOutput);
		}

		[Fact]
		public void LongLineIsRefusedBeforeThePortOpens()
		{
			// "R 12345" is one character longer than the "R 1234" that passes elsewhere. The port
			// is missing, yet the status is 2 rather than 4, which shows that the length check
			// runs before the port opens.
			string sFile = this.WriteTrainFile("R 12345", "text", "14:35", "answer");

			string sOutput;
			Assert.Equal(2, Stubs.RunMain(out sOutput, "upload", Path.Combine(this.msFolder, "ttyNone"), sFile));
			Assert.Contains("příliš dlouhé", sOutput);
		}

		[Fact]
		public void MissingPortCannotConnect()
		{
			string sFile = this.WriteTrainFile("R 1234", "text", "14:35", "answer");

			string sOutput;
			Assert.Equal(4, Stubs.RunMain(out sOutput, "upload", Path.Combine(this.msFolder, "ttyNone"), sFile));
			Assert.StartsWith("Nelze uskutečnit přenos.\r\nDoplňující informace: ", sOutput);
			Assert.Contains("No such file or directory", sOutput);
		}

		[Fact]
		public void FarEndThatDoesNotAcknowledgeGivesPacketError()
		{
			string sFile = this.WriteTrainFile("R 1234", "text", "14:35", "answer");
			string sPort = Path.Combine(this.msFolder, "ttyNak");
			// With -u, sed answers every line at once with NAK, which gives status 8.
			var objFarEnd = Stubs.StartFarEnd(sPort, "sed -u s/.*/NAK/");

			string sOutput;
			int iExit = Stubs.RunMain(out sOutput, "upload", sPort, sFile);
			objFarEnd.Kill();

			Assert.Equal(8, iExit);
			Assert.Contains("Příjemce nepotvrdil odeslaná data.", sOutput);
		}

		[Fact]
		public void FarEndThatNeverAnswersTimesOut()
		{
			string sFile = this.WriteTrainFile("R 1234", "text", "14:35", "answer");
			string sPort = Path.Combine(this.msFolder, "ttySilent");
			var objFarEnd = Stubs.StartFarEnd(sPort, "sleep 60");

			using (CDataManager objDataManager = new CDataManager())
			{
				objDataManager.SetSerialPortName(sPort);
				objDataManager.FileToUpload = sFile;
				// The test uses CDataManager directly instead of Main so that it can cut the read
				// timeout to 300 ms. The status is then 16.
				objDataManager.COMPort.ReadTimeout = 300;
				Assert.Equal(16u, objDataManager.UploadFile());
				Assert.StartsWith("Příjemce neodpověděl.", objDataManager.RetLastStatusCodeAsText());
			}
			objFarEnd.Kill();
		}
	}
}
