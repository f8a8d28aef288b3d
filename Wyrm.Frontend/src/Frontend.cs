/*
 * A Windows Forms window that collects options for the wyrm command-line tool and launches it
 * through cmd. Five radio buttons choose the subcommand, and their CheckedChanged handlers enable
 * only the option controls that subcommand reads. The checkbox handlers switch each path box and
 * its chooser button on or off. Paths are typed or picked through the three dialogs, and picking
 * or entering a bitmap also loads a scaled copy into bmp_preview, which OnPaint draws in the lower
 * band. Start is reached from either the button or the menu; it reads the controls, validates the
 * paths and assembles one quoted argument string for cmd.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Wyrm.Frontend
{
	/// <summary>
	/// Runs as the whole program: Main shows a single instance, and all state lives in its control
	/// and image fields.
	/// </summary>
	public class Frontend : Form
	{
		/// <summary>
		/// The dialogs are created once in the constructor and reused, so each still holds the
		/// folder or file last picked when it is opened again.
		/// </summary>
		private FolderBrowserDialog sta_filechooser;
		private OpenFileDialog bmp_filechooser;
		private OpenFileDialog reg_filechooser;
		/// <summary>
		/// Both images may stay null: melogo_right when the logo fails to load, and bmp_preview
		/// until a bitmap is first previewed. OnPaint handles either case.
		/// </summary>
		private Image melogo_right;
		private Image bmp_preview;
		
		private RadioButton cmd_map;
		private RadioButton cmd_statics;
		private RadioButton cmd_spawn;
		private RadioButton cmd_radarcol;
		private RadioButton cmd_all;
		
		private CheckBox glo_debug;
		private CheckBox glo_log;
		
		private CheckBox map_split;
		private ComboBox map_splitnum;
		
		private CheckBox sta_new;
		private CheckBox sta_custom;
		private TextBox sta_path;
		private Button sta_choose;
		
		private CheckBox reg_custom;
		private TextBox reg_path;
		private Button reg_choose;
		
		private Button bmp_choose;
		private TextBox bmp_path;
		private CheckBox bmp_showpreview;
		private Label bmp_label;
		
		private Button start;
		
		private string m_version = "1.0 RC3";
		
		/// <summary>
		/// Characters rejected in any path placed on the command line. The whole command is wrapped
		/// in one pair of quotes for cmd, so a space would split the argument, and the others are
		/// cmd quoting, redirection, pipe, escape or variable characters.
		/// </summary>
		private static readonly char[] unsafeChars = { ' ', '&', '|', '<', '>', '^', '"', '%' };
		
		public Frontend()
		{
			// Every control below is placed at absolute pixel positions inside this 640x480
			// window, and the fixed border style keeps the window from being resized.
			this.Bounds = new Rectangle(150, 100, 640, 480);
			
			this.Text = "Wyrm - Frontend v" + m_version;
			// wyrm.ico is loaded from the working directory with no fallback, unlike the logo
			// below.
			this.Icon = new Icon("wyrm.ico");
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			
			this.SuspendLayout();
			
			sta_filechooser = new FolderBrowserDialog();
			sta_filechooser.SelectedPath = ".";
			sta_filechooser.Description = "Folder with static-files:";
			sta_filechooser.RootFolder = Environment.SpecialFolder.MyComputer; 
			
			bmp_filechooser = new OpenFileDialog();
			bmp_filechooser.CheckFileExists = true;
			bmp_filechooser.DefaultExt = "bmp";
			bmp_filechooser.Multiselect = false;
			bmp_filechooser.InitialDirectory = Environment.CurrentDirectory;
			bmp_filechooser.Title = "bitmap-file:";
			
			reg_filechooser = new OpenFileDialog();
			reg_filechooser.CheckFileExists = true;
			reg_filechooser.DefaultExt = "txt";
			reg_filechooser.Multiselect = false;
			reg_filechooser.InitialDirectory = Environment.CurrentDirectory;
			// Pre-selects the same default region file that reg_path starts with.
			reg_filechooser.FileName = "basescripts\\region_default.txt";
			reg_filechooser.Title = "Region-file:";
			
			MainMenu mm = new MainMenu();
			
			MenuItem wyrm = new MenuItem("Wyrm");
			// This local shadows the start field, which is why the button is later built through
			// this.start; the menu item and the button share the Start handler.
			MenuItem start = new MenuItem("Wyrm starten");
			start.Click += new EventHandler(Start);
			wyrm.MenuItems.Add(start);
			wyrm.MenuItems.Add("-");
			MenuItem close = new MenuItem("Beenden");
			close.Click += new EventHandler(Exit);
			wyrm.MenuItems.Add(close);
			
			mm.MenuItems.Add(wyrm);
			
			this.Menu = mm;
			
			// The logo is optional: if loading fails, melogo_right stays null and the try block in
			// OnPaint skips it.
			try
			{
				melogo_right = Image.FromFile("melogo.jpg");
			}
			catch
			{}
			
			cmd_map = new RadioButton();
			cmd_statics = new RadioButton();
			cmd_spawn = new RadioButton();
			cmd_radarcol = new RadioButton();
			cmd_all = new RadioButton();
			
			// This is set before the CheckedChanged handlers are attached, so cmd_map_change does
			// not run at startup. The map-mode enabled states come from the defaults set on each
			// control below.
			cmd_map.Checked = true;
			
			cmd_map.Text = "map";
			cmd_statics.Text = "statics";
			cmd_spawn.Text = "spawn";
			cmd_radarcol.Text = "radarcol";
			cmd_all.Text = "all";
			
			cmd_map.Bounds = new Rectangle(50, 5, 100, 25);
			cmd_statics.Bounds = new Rectangle(170, 5, 100, 25);
			cmd_spawn.Bounds = new Rectangle(270, 5, 100, 25);
			cmd_radarcol.Bounds = new Rectangle(370, 5, 100, 25);
			cmd_all.Bounds = new Rectangle(470, 5, 100, 25);
			
			cmd_map.CheckedChanged += new EventHandler(cmd_map_change);			
			cmd_statics.CheckedChanged += new EventHandler(cmd_statics_change);
			cmd_spawn.CheckedChanged += new EventHandler(cmd_spawn_change);
			cmd_radarcol.CheckedChanged += new EventHandler(cmd_radarcol_change);
			cmd_all.CheckedChanged += new EventHandler(cmd_all_change);
			
			this.Controls.Add(cmd_map);
			this.Controls.Add(cmd_statics);
			this.Controls.Add(cmd_spawn);
			this.Controls.Add(cmd_radarcol);
			this.Controls.Add(cmd_all);
			
			glo_debug = new CheckBox();
			
			glo_debug.Text = "debug";
			glo_debug.Click += new EventHandler(glo_change);
			glo_debug.Bounds = new Rectangle(200, 245, 100, 25);
			glo_debug.Checked = true;
			
			this.Controls.Add(glo_debug);
			
			glo_log = new CheckBox();
			
			glo_log.Text = "debug -- > logfile";
			glo_log.Bounds = new Rectangle(300, 245, 160, 25);
			
			this.Controls.Add(glo_log);
			
			map_split = new CheckBox();
			
			map_split.Text = "Custom Splitnum";
			map_split.CheckedChanged += new EventHandler(map_change);
			map_split.Bounds = new Rectangle(10, 45, 130, 25);
			
			this.Controls.Add(map_split);
			
			map_splitnum = new ComboBox();
			
			map_splitnum.Bounds = new Rectangle(30, 75, 80, 25);
			map_splitnum.Enabled = false;
			
			// Lists every divisor of 768, which gives 18 entries starting 1, 2, 3, 4, 6, 8, 12, so
			// index 5 preselects 8.
			for ( int c=1; c<=768; c++ )
				if (768 % c == 0)
					map_splitnum.Items.Add(c);
			
			map_splitnum.SelectedIndex = 5;
			
			this.Controls.Add(map_splitnum);
			
			// sta_new starts checked but disabled, matching map mode, where Start ignores it; the
			// statics, spawn and all handlers enable it.
			sta_new = new CheckBox();
			
			sta_new.Text = "Create new Statics";
			sta_new.Bounds = new Rectangle(160, 45, 150, 25);
			sta_new.Click += new EventHandler(sta_new_change);
			sta_new.Enabled = false;
			sta_new.Checked = true;
			
			this.Controls.Add(sta_new);
			
			sta_custom = new CheckBox();
			
			sta_custom.Text = "Custom Static-Path";
			sta_custom.Bounds = new Rectangle(160, 70, 150, 25);
			sta_custom.CheckedChanged += new EventHandler(sta_custom_change);
			sta_custom.Enabled = false;

			this.Controls.Add(sta_custom);
			
			sta_path = new TextBox();
			
			sta_path.Text = ".";
			sta_path.Bounds = new Rectangle(190, 100, 130, 25);
			sta_path.Enabled = false;
			
			this.Controls.Add(sta_path);
			
			sta_choose = new Button();
			
			sta_choose.Text = "...";
			sta_choose.Bounds = new Rectangle(160, 100, 25, 20);
			sta_choose.Click += new EventHandler(sta_choose_Click);
			sta_choose.Enabled = false;
			
			this.Controls.Add(sta_choose);
			
			// The region options start disabled because only the spawn and all branches of Start
			// read them.
			reg_custom = new CheckBox();
			
			reg_custom.Text = "Custom Regionfile";
			reg_custom.Bounds = new Rectangle(160, 150, 150, 25);
			reg_custom.CheckedChanged += new EventHandler(reg_custom_change);
			reg_custom.Enabled = false;

			this.Controls.Add(reg_custom);
			
			reg_path = new TextBox();
			
			reg_path.Text = "basescripts\\region_default.txt";
			reg_path.Bounds = new Rectangle(190, 180, 130, 25);
			reg_path.Enabled = false;
			
			this.Controls.Add(reg_path);
			
			reg_choose = new Button();
			
			reg_choose.Text = "...";
			reg_choose.Bounds = new Rectangle(160, 180, 25, 20);
			reg_choose.Click += new EventHandler(reg_choose_Click);
			reg_choose.Enabled = false;
			
			this.Controls.Add(reg_choose);
			
			bmp_label = new Label();
			
			bmp_label.Text = "Bitmap-Path";
			bmp_label.Bounds = new Rectangle(15, 280, 150, 20);
			
			this.Controls.Add(bmp_label);
			
			bmp_path = new TextBox();
			
			bmp_path.Bounds = new Rectangle(45, 300, 140, 25);
			// Pressing Enter in this box loads a preview from the typed path; typing alone does
			// not.
			bmp_path.KeyDown += new KeyEventHandler(bmp_path_KeyDown);
			
			this.Controls.Add(bmp_path);
			
			bmp_choose = new Button();
			
			bmp_choose.Text = "...";
			bmp_choose.Click += new EventHandler(bmp_choose_Click);
			bmp_choose.Bounds = new Rectangle(15, 300, 25, 20);
			
			this.Controls.Add(bmp_choose);
			
			bmp_showpreview = new CheckBox();
			
			bmp_showpreview.Text = "Show Preview";
			bmp_showpreview.Checked = true;
			bmp_showpreview.Bounds = new Rectangle(15, 330, 150, 25);
			bmp_showpreview.Click += new EventHandler(bmp_showpreview_Click);
			
			this.Controls.Add(bmp_showpreview);
			
			this.start = new Button();
			
			this.start.Text = "Start Wyrm";
			this.start.Bounds = new Rectangle(20, 380, 150, 25);
			this.start.Click += new EventHandler(Start);
			
			this.Controls.Add(this.start);
		}
		
		/// <summary>
		/// Draws the separator lines. Horizontal rules sit under the radio row at y 33, above the
		/// debug row at y 240 and above the bitmap area at y 275. Two vertical rules at x 145 and
		/// 345 split the options band into the map, statics/region and logo columns.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			
			using (Pen thin = new Pen(Color.Black, 2), thick = new Pen(Color.Black, 3))
			{
				e.Graphics.DrawLine( thin, 0, 0, 640, 0);
				e.Graphics.DrawLine( thick, 0, 240, 640, 240);
				e.Graphics.DrawLine( thick, 0, 33, 640, 33);
				e.Graphics.DrawLine( thick, 0, 275, 640, 275);
				
				e.Graphics.DrawLine( thin, 145, 33, 145, 240);
				e.Graphics.DrawLine( thin, 345, 33, 345, 240);
				
				// DrawImage throws on a null image, so this catch skips a logo that never loaded.
				try
				{
					e.Graphics.DrawImage( melogo_right, 349, 60, 280, 154 );
				}
				catch 
				{}
				
				// With no preview loaded, reading bmp_preview.Width throws, and the catch draws an
				// empty frame of the same 212x142 size that previews are scaled to.
				try
				{
					e.Graphics.DrawImage( bmp_preview, 230, 280, bmp_preview.Width, bmp_preview.Height );
				}
				catch
				{
					e.Graphics.DrawRectangle( thin, 230, 280, 212, 142);
				}
			}
			
			e.Graphics.DrawString("© by Example Author", Font, Brushes.Black, 510, 390);
			e.Graphics.DrawString("www.sample-shard.example, 2k4", Font, Brushes.Black, 475, 405);
		}
		
		/// <summary>
		/// Windows Forms and its common dialogs need a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		public static void Main()
		{			
			Application.Run(new Frontend());
		}
		
		private void Exit(object sender, EventArgs args)
		{
			Application.Exit();
		}
		
		/// <summary>
		/// Builds the cmd argument as /k followed by one quoted command line, using the branch for
		/// the checked radio button. Any missing or rejected path is reported through WyrmError,
		/// and the method returns before anything is launched. For example, map with split 8,
		/// bitmap a.bmp and debug on gives /k "wyrm map --split:8  a.bmp --debug". The two spaces
		/// appear because the split value carries a trailing space and the bitmap path adds a
		/// leading one.
		/// </summary>
		private void Start(object sender, EventArgs args)
		{
			// /k makes cmd run the command and then keep its window open, so the tool's output
			// stays visible.
			string strCmdLine = "/k \"wyrm";
			
			if (cmd_map.Checked)
			{
				strCmdLine += " map";
				if (map_split.Checked)
				{
					strCmdLine += " --split:";
					strCmdLine += map_splitnum.SelectedItem.ToString() + " ";
				}
				// The bitmap path is required here. A failed load leaves the text "File Not
				// Found", whose spaces make this check reject it.
				if (bmp_path.Text != "")
					if (bmp_path.Text.IndexOfAny(unsafeChars) == -1)
						strCmdLine += " " + bmp_path.Text;
					else
					{
						new WyrmError("Spaces in Filepaths are not allowed (bitmap-path)", this.Icon);
						return;
					}
				else
				{
					new WyrmError("No bitmap-file given", this.Icon);
					return;
				}
			}
			else if (cmd_statics.Checked)
			{
				// Statics and spawn add their flags in the order --new, --path:, then --region:
				// for spawn, and the bitmap path last. The flag text is appended before its path
				// is validated, but a rejected path returns, so the partial string is dropped.
				strCmdLine += " statics";
				if (sta_new.Checked)
					strCmdLine += " --new";
				if (sta_custom.Checked)
				{
					strCmdLine += " --path:";
					if (sta_path.Text != "")
						if (sta_path.Text.IndexOfAny(unsafeChars) == -1)
							strCmdLine += sta_path.Text;
						else
						{
							new WyrmError("Spaces in Filepaths are not allowed (static-path)", this.Icon);
							return;
						}
					else
					{
						new WyrmError("Not custom static-path given", this.Icon);
						return;
					}
				}
				if (bmp_path.Text != "")
					if (bmp_path.Text.IndexOfAny(unsafeChars) == -1)
						strCmdLine += " " + bmp_path.Text;
					else
					{
						new WyrmError("Spaces in Filepaths are not allowed (bitmap-path)", this.Icon);
						return;
					}
				else
				{
					new WyrmError("No bitmap-file given", this.Icon);
					return;
				}
			}
			else if (cmd_spawn.Checked)
			{
				strCmdLine += " spawn";
				if (sta_new.Checked)
					strCmdLine += " --new";
				if (sta_custom.Checked)
				{
					strCmdLine += " --path:";
					if (sta_path.Text != "")
						if (sta_path.Text.IndexOfAny(unsafeChars) == -1)
							strCmdLine += sta_path.Text;
						else
						{
							new WyrmError("Spaces in Filepaths are not allowed (static-path)", this.Icon);
							return;
						}
					else
					{
						new WyrmError("Not custom static-path given", this.Icon);
						return;
					}
				}
				if (reg_custom.Checked)
				{
					strCmdLine += " --region:";
					if (reg_path.Text != "")
						if (reg_path.Text.IndexOfAny(unsafeChars) == -1)
							strCmdLine += reg_path.Text;
						else
						{
							new WyrmError("Spaces in Filepaths are not allowed (regionfile)", this.Icon);
							return;
						}
					else
					{
						new WyrmError("Not custom regionfile given", this.Icon);
						return;
					}
				}
				if (bmp_path.Text != "")
					if (bmp_path.Text.IndexOfAny(unsafeChars) == -1)
						strCmdLine += " " + bmp_path.Text;
					else
					{
						new WyrmError("Spaces in Filepaths are not allowed (bitmap-path)", this.Icon);
						return;
					}
				else
				{
					new WyrmError("No bitmap-file given", this.Icon);
					return;
				}
			}
			else if (cmd_radarcol.Checked)
				strCmdLine += " radarcol";
			else if (cmd_all.Checked)
			{
				if (sta_new.Checked)
					strCmdLine += " --new";
				if (sta_custom.Checked)
				{
					strCmdLine += " --path:";
					if (sta_path.Text != "")
						if (sta_path.Text.IndexOfAny(unsafeChars) == -1)
							strCmdLine += sta_path.Text;
						else
						{
							new WyrmError("Spaces in Filepaths are not allowed (static-path)", this.Icon);
							return;
						}
					else
					{
						new WyrmError("Not custom static-path given", this.Icon);
						return;
					}
				}
				if (reg_custom.Checked)
				{
					strCmdLine += " --region:";
					if (reg_path.Text != "")
						if (reg_path.Text.IndexOfAny(unsafeChars) == -1)
							strCmdLine += reg_path.Text;
						else
						{
							new WyrmError("Spaces in Filepaths are not allowed (regionfile)", this.Icon);
							return;
						}
					else
					{
						new WyrmError("Not custom regionfile given", this.Icon);
						return;
					}
				}
				if (map_split.Checked)
				{
					strCmdLine += " --split:";
					strCmdLine += map_splitnum.SelectedItem.ToString() + " ";
				}
				if (bmp_path.Text != "")
					if (bmp_path.Text.IndexOfAny(unsafeChars) == -1)
						strCmdLine += " " + bmp_path.Text;
					else
					{
						new WyrmError("Spaces in Filepaths are not allowed (bitmap-path)", this.Icon);
						return;
					}
				else
				{
					new WyrmError("No bitmap-file given", this.Icon);
					return;
				}
			}
			
			// --log is only ever added after --debug, matching glo_change, which enables glo_log
			// only while debug is checked.
			if (glo_debug.Checked)
			{
				strCmdLine += " --debug";
				if (glo_log.Checked)
					strCmdLine += " --log";
			}
			
			strCmdLine += "\"";
			
			// wyrm.exe is looked for relative to the working directory before cmd is started.
			if (File.Exists("wyrm.exe"))
				Process.Start("cmd", strCmdLine);
			else
				new WyrmError("Wyrm.exe nicht gefunden", this.Icon);
		}
		
		/// <summary>
		/// Runs both when cmd_map gains the check and when it loses it, so every dependent control
		/// is set from me.Checked. A path box and its chooser button are enabled only when their
		/// section is active and their custom checkbox is ticked.
		/// </summary>
		private void cmd_map_change(object sender, EventArgs e)
		{
			RadioButton me = sender as RadioButton;
			
			map_split.Enabled = me.Checked;
			map_splitnum.Enabled = (me.Checked && map_split.Checked);
			sta_custom.Enabled = !me.Checked;
			sta_path.Enabled = (!me.Checked && sta_custom.Checked);
			sta_new.Enabled = !me.Checked;
			sta_choose.Enabled = sta_path.Enabled;
			reg_custom.Enabled = !me.Checked;
			reg_path.Enabled = (!me.Checked && reg_custom.Checked);
			reg_choose.Enabled = reg_path.Enabled;
			bmp_choose.Enabled = me.Checked;
			bmp_path.Enabled = me.Checked;
			bmp_showpreview.Enabled = me.Checked;
			bmp_label.Enabled = me.Checked;
		}
		
		/// <summary>
		/// Same pattern as cmd_map_change: statics enables the static-path, new-statics and bitmap
		/// controls, and disables the split and region options.
		/// </summary>
		private void cmd_statics_change(object sender, EventArgs e)
		{
			RadioButton me = sender as RadioButton;
			
			sta_custom.Enabled = me.Checked;
			sta_path.Enabled = (me.Checked && sta_custom.Checked);
			sta_new.Enabled = me.Checked;
			sta_choose.Enabled = sta_path.Enabled;
			map_split.Enabled = !me.Checked;
			map_splitnum.Enabled = (!me.Checked && map_split.Checked);
			reg_custom.Enabled = !me.Checked;
			reg_path.Enabled = (!me.Checked && reg_custom.Checked);
			reg_choose.Enabled = reg_path.Enabled;
			bmp_choose.Enabled = me.Checked;
			bmp_path.Enabled = me.Checked;
			bmp_showpreview.Enabled = me.Checked;
			bmp_label.Enabled = me.Checked;
		}
		
		/// <summary>
		/// Spawn enables the static, region and bitmap options and disables the split options,
		/// matching the flags its branch in Start reads.
		/// </summary>
		private void cmd_spawn_change(object sender, EventArgs e)
		{
			RadioButton me = sender as RadioButton;
			
			sta_custom.Enabled = me.Checked;
			sta_path.Enabled = (me.Checked && sta_custom.Checked);
			sta_new.Enabled = me.Checked;
			sta_choose.Enabled = sta_path.Enabled;
			map_split.Enabled = !me.Checked;
			map_splitnum.Enabled = (!me.Checked && map_split.Checked);
			reg_custom.Enabled = me.Checked;
			reg_path.Enabled = (me.Checked && reg_custom.Checked);
			reg_choose.Enabled = reg_path.Enabled;
			bmp_choose.Enabled = me.Checked;
			bmp_path.Enabled = me.Checked;
			bmp_showpreview.Enabled = me.Checked;
			bmp_label.Enabled = me.Checked;
		}
		
		/// <summary>
		/// Checking radarcol disables every option control, since Start adds no options for it; on
		/// losing the check, all of them are enabled again.
		/// </summary>
		private void cmd_radarcol_change(object sender, EventArgs e)
		{
			RadioButton me = sender as RadioButton;
			
			sta_custom.Enabled = !me.Checked;
			sta_path.Enabled = (!me.Checked && sta_custom.Checked);
			sta_new.Enabled = !me.Checked;
			sta_choose.Enabled = sta_path.Enabled;
			map_split.Enabled = !me.Checked;
			map_splitnum.Enabled = !me.Checked;
			reg_custom.Enabled = !me.Checked;
			reg_path.Enabled = reg_custom.Enabled;
			reg_choose.Enabled = reg_path.Enabled;
			bmp_choose.Enabled = !me.Checked;
			bmp_path.Enabled = !me.Checked;
			bmp_showpreview.Enabled = !me.Checked;
			bmp_label.Enabled = !me.Checked;
		}
		
		/// <summary>
		/// All enables every option group, and each path box still depends on its custom checkbox
		/// being ticked.
		/// </summary>
		private void cmd_all_change(object sender, EventArgs e)
		{
			RadioButton me = sender as RadioButton;
			
			map_split.Enabled = me.Checked;
			map_splitnum.Enabled = (me.Checked && map_split.Checked);
			sta_custom.Enabled = me.Checked;
			sta_path.Enabled = (me.Checked && sta_custom.Checked);
			sta_new.Enabled = me.Checked;
			sta_choose.Enabled = sta_path.Enabled;
			reg_custom.Enabled = me.Checked;
			reg_path.Enabled = (me.Checked && reg_custom.Checked);
			reg_choose.Enabled = reg_path.Enabled;
			bmp_choose.Enabled = me.Checked;
			bmp_path.Enabled = me.Checked;
			bmp_showpreview.Enabled = me.Checked;
			bmp_label.Enabled = me.Checked;
		}
		
		/// <summary>
		/// Enables glo_log only while debug is checked, since Start emits --log only together with
		/// --debug.
		/// </summary>
		private void glo_change(object sender, EventArgs e)
		{
			CheckBox me = sender as CheckBox;
			
			if ( me.Text.Equals("debug") )
			{
				if (me.Checked)
					glo_log.Enabled = true;
				else
					glo_log.Enabled = false;
			}
		}
		
		/// <summary>
		/// Enables the divisor list only while the custom split is ticked; Start reads the list
		/// only in that case.
		/// </summary>
		private void map_change(object sender, EventArgs e)
		{
			CheckBox me = sender as CheckBox;
			
			map_splitnum.Enabled = me.Checked;
		}
		
		private void sta_new_change(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Keeps the static path box and its chooser button usable only while a custom static path
		/// is requested.
		/// </summary>
		private void sta_custom_change(object sender, EventArgs e)
		{
			CheckBox me = sender as CheckBox;
			
			sta_path.Enabled = me.Checked;
			sta_choose.Enabled = me.Checked;
		}
		
		/// <summary>
		/// Cancelling the dialog leaves the current path text unchanged.
		/// </summary>
		private void sta_choose_Click(object sender, EventArgs e)
		{
			if (sta_filechooser.ShowDialog() == DialogResult.OK)
				sta_path.Text = sta_filechooser.SelectedPath;
		}
		
		private void reg_choose_Click(object sender, EventArgs e)
		{
			if (reg_filechooser.ShowDialog() == DialogResult.OK)
				reg_path.Text = reg_filechooser.FileName;
		}
		
		/// <summary>
		/// Keeps the region path box and its chooser button usable only while a custom region file
		/// is requested.
		/// </summary>
		private void reg_custom_change(object sender, EventArgs e)
		{
			CheckBox me = sender as CheckBox;
			
			reg_path.Enabled = me.Checked;
			reg_choose.Enabled = me.Checked;
		}
		
		/// <summary>
		/// With preview on, the chosen path is shown only after the image decodes and scales, so a
		/// failed load shows "File Not Found" instead. With preview off, only the file's existence
		/// is checked and no image is opened.
		/// </summary>
		private void bmp_choose_Click(object sender, EventArgs e)
		{
			if (bmp_filechooser.ShowDialog() == DialogResult.OK)
				if (bmp_showpreview.Checked)
				{				
					try
					{
						// The source is scaled to the fixed 212x142 preview box, and that copy is
						// kept while the source and the old preview are disposed.
						Bitmap bmp;
						using (Image source = Image.FromFile(bmp_filechooser.FileName))
							bmp = new Bitmap( source, new Size(212, 142) );
						if (bmp_preview != null)
							bmp_preview.Dispose();
						bmp_preview = bmp;
						
						// Set only after the preview is replaced, so the text and the drawn
						// preview come from the same file.
						bmp_path.Text = bmp_filechooser.FileName;
						
						// Refresh repaints immediately, so OnPaint draws the new preview.
						this.Refresh();
					}
					catch
					{
						bmp_path.Text = "File Not Found";
					}
				}
				else
				{
					if (File.Exists(bmp_filechooser.FileName))
						bmp_path.Text = bmp_filechooser.FileName;
					else
						bmp_path.Text = "File Not Found";
				}
		}
		
		/// <summary>
		/// Unchecking does nothing, so a preview already loaded stays drawn. Checking reloads from
		/// whatever path is currently in the text box.
		/// </summary>
		private void bmp_showpreview_Click(object sender, EventArgs e)
		{
			CheckBox me = sender as CheckBox;
			
			if (me.Checked)
				if (File.Exists(bmp_path.Text))
				{
					try
					{
						Bitmap bmp;
						using (Image source = Image.FromFile(bmp_path.Text))
							bmp = new Bitmap( source, new Size(212, 142) );
						if (bmp_preview != null)
							bmp_preview.Dispose();
						bmp_preview = bmp;
						
						this.Refresh();
					}
					catch
					{
						bmp_path.Text = "File Not Found";
					}
				}
				else
					bmp_path.Text = "File Not Found";
		}
		
		/// <summary>
		/// Unlike the checkbox handler, this tries the load without File.Exists and relies on the
		/// catch for missing or unreadable files. The old preview is disposed only after the new
		/// bitmap is built, so a failed load keeps the previous one.
		/// </summary>
		private void bmp_path_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Enter)&&(bmp_showpreview.Checked))
			{
				try
				{
					Bitmap bmp;
					using (Image source = Image.FromFile(bmp_path.Text))
						bmp = new Bitmap( source, new Size(212, 142) );
					if (bmp_preview != null)
						bmp_preview.Dispose();
					bmp_preview = bmp;
					this.Refresh();
				}
				catch
				{
					bmp_path.Text = "File Not Found";
				}
			}
		}
	}
}
