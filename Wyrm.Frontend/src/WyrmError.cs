using System;
using System.Drawing;
using System.Windows.Forms;

namespace Wyrm.Frontend
{
	public class WyrmError : Form
	{
		public WyrmError(string message, Icon icon) /*Displays an error to the user*/
		{
			Size = new Size(350, 130);
			Text = "Wyrm - Error";
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = icon;

			Button ok = new Button(); /*Add the ok button*/
			ok.Text = "OK";
			ok.Bounds = new Rectangle(100, 60, 150, 25);
			ok.Click += new EventHandler(ok_Click);
			Controls.Add(ok);

			Label text = new Label(); /*Add the text*/
			text.Text = message;
			text.Bounds = new Rectangle(20, 20, 310, 70);
			Controls.Add(text);

			// Show is modeless, so constructing this form displays it at once and returns without
			// waiting for OK.
			Show(); /*Show the error*/
		}

		void ok_Click(object sender, EventArgs e) /*This is called when the OK button is clicked*/
		{
			// Dispose closes the window too, so this instance can't be shown again.
			Dispose();
		}
	}
}
