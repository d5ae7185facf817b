/*
 * Checks the about dialog by running Main with "about" while a WinForms timer looks for an open
 * FormAbout every 100 ms. The timer ticks on the test thread through the message loop that
 * ShowDialog runs. When the timer finds the form, it copies the Text of each direct child control
 * and presses the AcceptButton. That must close the dialog so that Main can return 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LocalTimeToSerialPort.Tests
{
	public class AboutTests
	{
		[Fact]
		public void AboutShowsItsTextsAndClosesOnTheButton()
		{
			List<string> asTexts = new List<string>();
			int iTicks = 0;
			Timer objTimer = new Timer();
			objTimer.Interval = 100;
			objTimer.Tick += delegate
			{
				iTicks = iTicks + 1;
				foreach (Form objForm in Application.OpenForms)
				{
					if (objForm is FormAbout)
					{
						// Stopping first keeps a later tick from reading and clicking the same
						// form again.
						objTimer.Stop();
						foreach (Control objControl in objForm.Controls)
						{
							asTexts.Add(objControl.Text);
						}
						objForm.AcceptButton.PerformClick();
						return;
					}
				}
				if (iTicks == 100)
				{
					// No dialog after 10 s: close whatever is open, so the test fails and does not hang.
					objTimer.Stop();
					foreach (Form objForm in new List<Form>(Application.OpenForms.Cast<Form>()))
					{
						objForm.Close();
					}
				}
			};
			objTimer.Start();

			string sOutput;
			Assert.Equal(0, Stubs.RunMain(out sOutput, "about"));
			Assert.Contains("Vlakový informační systém", asTexts);
			Assert.Contains("Rev 17.07.20.0", asTexts);
			Assert.Contains("Ing. Petr Svoboda", asTexts);
		}
	}
}
