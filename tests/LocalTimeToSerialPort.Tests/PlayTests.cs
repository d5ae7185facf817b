using System;
using System.IO;
using Xunit;

namespace LocalTimeToSerialPort.Tests
{
	public class PlayTests
	{
		private readonly string msFolder = Stubs.NewFolder();

		public PlayTests()
		{
			// stubs/asound.conf writes what is played to played.raw in the working directory.
			Directory.SetCurrentDirectory(this.msFolder);
		}

		[Fact]
		public void CommandPlaysItsWavFile()
		{
			// Mono plays whole periods of 1/8 s only, so the sound is one period: 1000 samples at 8000 Hz.
			byte[] abSamples = new byte[2000];
			for (int i = 0; i < abSamples.Length; i += 2)
			{
				abSamples[i + 1] = (byte)(i % 100);
			}
			using (BinaryWriter objWav = new BinaryWriter(File.Create(Path.Combine(this.msFolder, "hi_there_.wav"))))
			{
				objWav.Write(new char[] { 'R', 'I', 'F', 'F' });
				objWav.Write(36 + abSamples.Length);
				objWav.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
				objWav.Write(16);
				objWav.Write((short)1);     // PCM
				objWav.Write((short)1);     // mono
				objWav.Write(8000);         // samples per second
				objWav.Write(16000);        // bytes per second
				objWav.Write((short)2);     // bytes per sample
				objWav.Write((short)16);    // bits per sample
				objWav.Write(new char[] { 'd', 'a', 't', 'a' });
				objWav.Write(abSamples.Length);
				objWav.Write(abSamples);
			}

			string sOutput;
			Assert.Equal(0, Stubs.RunMain(out sOutput, "play", this.msFolder, "AB hi there.\r"));
			// Mono closes the sound device, and so writes out the samples, when the device is
			// finalized: at program exit, or here.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.Equal(abSamples, File.ReadAllBytes(Path.Combine(this.msFolder, "played.raw")));
		}

		[Fact]
		public void EmptyCommandPlaysNothing()
		{
			string sOutput;
			Assert.Equal(1, Stubs.RunMain(out sOutput, "play", this.msFolder, "AB "));
			Assert.False(File.Exists(Path.Combine(this.msFolder, "played.raw")));
		}

		[Fact]
		public void MissingWavFileThrows()
		{
			string sOutput;
			Exception objError = Assert.ThrowsAny<Exception>(() => Stubs.RunMain(out sOutput, "play", this.msFolder, "AB nic"));
			Assert.Contains("nic.wav", objError.Message);
		}
	}
}
