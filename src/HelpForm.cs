/*
 * Shows a four-step user guide, one step at a time, in two read-only text boxes that lie on top of
 * each other. buildUpText decides for each step which box carries the text and which of the bottom
 * buttons is visible. Next and Back move the static gStep up and down by one, the Back that step 4
 * shows returns to step 1, and each handler calls buildUpText again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EditBellalorTrainer
{
	/// <summary>
	/// Summary description for HelpForm.
	/// </summary>
	public class HelpForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.TextBox textBox1;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Label label1;
	
		/// <summary>
		/// Static, so the step carries over when a new HelpForm is created; it starts at 1.
		/// </summary>
		static int gStep = 1;
		
		public HelpForm()
		{
			InitializeComponent();
			// Shows the saved step rather than always starting at step 1.
			buildUpText(gStep);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.button4 = new System.Windows.Forms.Button();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(8, 288);
			this.button1.Name = "button1";
			this.button1.TabIndex = 0;
			this.button1.Text = "Back";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(128, 288);
			this.button2.Name = "button2";
			this.button2.TabIndex = 1;
			this.button2.Text = "Next";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(256, 288);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(56, 24);
			this.button3.TabIndex = 2;
			this.button3.Text = "Done";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// textBox1
			// 
			this.textBox1.AcceptsReturn = true;
			this.textBox1.AcceptsTab = true;
			this.textBox1.Location = new System.Drawing.Point(16, 8);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(296, 272);
			this.textBox1.TabIndex = 3;
			this.textBox1.Text = "textBox1";
			// 
			// textBox2
			// 
			this.textBox2.AcceptsReturn = true;
			this.textBox2.AcceptsTab = true;
			this.textBox2.Location = new System.Drawing.Point(16, 8);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox2.Size = new System.Drawing.Size(296, 272);
			this.textBox2.TabIndex = 4;
			this.textBox2.Text = "textBox2";
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(128, 288);
			this.button4.Name = "button4";
			this.button4.TabIndex = 5;
			this.button4.Text = "Back";
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.Enabled = false;
			this.checkBox1.Location = new System.Drawing.Point(224, 264);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(72, 32);
			this.checkBox1.TabIndex = 6;
			this.checkBox1.Checked = true;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 264);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 32);
			this.label1.TabIndex = 7;
			// 
			// HelpForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 317);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Name = "HelpForm";
			this.Text = "User Guide";
			this.ResumeLayout(false);

		}
		#endregion

		private void button3_Click(object sender, System.EventArgs e)
		{
			// Close on a form shown with ShowDialog hides it, so Form1 can show the same instance
			// again.
			this.Close();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Back steps down by one and redraws; each step shows it only where a step lies below.
			gStep--;
			buildUpText(gStep);
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			// Next steps up by one and redraws; step 4 hides it.
			gStep++;
			buildUpText(gStep);
		}

		private void button4_Click(object sender, System.EventArgs e)
		{
			// Returns to the first step and redraws.
			gStep = 1;
			buildUpText(gStep);
		}

		public void buildUpText(int step)
		{
			// textBox1 and textBox2 share a location and size, as do button2 and button4. Each
			// case therefore makes exactly one box visible and sets the buttons for that step;
			// only step 4 shows Done.
			switch (step)
			{
				case 1:
					textBox1.Visible = true;
					textBox2.Visible = false;
					button1.Visible = false;
					button2.Visible = true;
					button4.Visible = false;
					button3.Visible = false;
					textBox1.Text = "The following tutorial details how to map out halo memory globals into the trainer you will place into your halo xbe.\n\n* IN GENERAL *\nYou can manually map four fields:  Halo Memory Address, Short Halo Name, Long Halo Name, Short Description. Just paste in to the empty XBE globals see help step 2.\n\nNow to map out the full contents of the XBE globals window:\n\nStep 1.  Click `Reload` to get the globals from a new XBE. Maintain a console connection throughout this tutorial for crash reports.";
					break;
				case 2:
					textBox1.Visible = false;
					textBox2.Visible = true;
					button1.Visible = true;
					button2.Visible = true;
					button4.Visible = false;
					button3.Visible = false;
					textBox2.Text = "Step 2.  In the left column picklist you can transfer any global to the right column by hilighting then clicking the >.   You can also paste in Halo 3 Memory Location text displayed by clicked on that selection.  You can also clear out right column items in order to fill in 10 unique global entries.\n";
					break;
				case 3:
					textBox1.Visible = true;
					textBox2.Visible = false;
					button1.Visible = true;
					button2.Visible = true;
					button4.Visible = false;
					button3.Visible = false;
					textBox1.Text = "Step 3.  After filling in the 10 Halo Globals in the right column choose save to save those 10 globals globals to the XBE and test it out in Halo.\n\nNote:  You can always click on entries in the left column to select that default halo global then manipulate it further - adjust name, short name, optimize short name, etc.";
					break;
				case 4:
					textBox1.Visible = false;
					textBox2.Visible = true;
					button1.Visible = false;
					button2.Visible = false;
					button4.Visible = true;
					button3.Visible = true;
					textBox2.Text = "CAUTION:  if your access path to the XBE is virtual as in using Xlink then the memory locations you choose will point to your HOST PC - not the hardware console you are testing the trainer on!";
					break;
			}
		}
	}
}
