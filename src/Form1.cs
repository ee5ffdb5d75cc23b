/*
 * Keeps a catalog of known game variables in the left list and ten editable trainer slots in the
 * right list, and moves them to and from an executable that stays open as a shared read-write
 * stream. Opening a file makes a timestamped backup, then load_XBE_Globals reads ten
 * null-terminated names and ten little-endian addresses from two fixed offsets into the slot
 * objects. The transfer button copies a catalog entry over the selected slot, cutting its name to
 * twelve characters, and marks the form dirty. Saving shrinks the names until they fit the byte
 * budget, writes names, stamp and addresses back to the same offsets, and clears the dirty flag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace EditBellalorTrainer
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// The open executable. Load and save seek it to absolute offsets, and it stays open until
		/// another file replaces it or the form is disposed.
		/// </summary>
		Stream gStream;

		/// <summary>
		/// Created on first use and then reused, because a form closed after ShowDialog is hidden
		/// rather than disposed.
		/// </summary>
		HelpForm gHelpForm = null;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button openButton;
		private System.Windows.Forms.Button loadButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button transferButton;
		private System.Windows.Forms.TextBox haloGlobalsDesc;
		private System.Windows.Forms.TextBox xbeGlobalsDesc;
		private System.Windows.Forms.CheckedListBox xbeGlobalsListBox;
		private System.Windows.Forms.CheckedListBox haloGlobalsListBox;
		/// <summary>
		/// Set by a transfer and cleared by load, save and init. While it is true, Open and Reload
		/// ask before discarding changes.
		/// </summary>
		bool gDirty = false;

	    private System.ComponentModel.Container components = null;

		public Form1()
		{
			// This must run first, because both init methods add items to list boxes that it
			// creates.
			InitializeComponent();
			gStream = null;
			// Adds ten placeholder slots. Every loop over indexes 0 to 9 elsewhere depends on
			// exactly this count.
			init_XBE_Globals();
			init_Halo_Globals();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Closing the stream does not write unsaved slot edits; only save_XBE_Globals
				// writes them.
				if (gStream != null)
				{
					gStream.Close();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.openButton = new System.Windows.Forms.Button();
			this.loadButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.transferButton = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.haloGlobalsListBox = new System.Windows.Forms.CheckedListBox();
			this.haloGlobalsDesc = new System.Windows.Forms.TextBox();
			this.helpButton = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.xbeGlobalsListBox = new System.Windows.Forms.CheckedListBox();
			this.xbeGlobalsDesc = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// openButton
			// 
			this.openButton.Location = new System.Drawing.Point(16, 360);
			this.openButton.Name = "openButton";
			this.openButton.TabIndex = 3;
			this.openButton.Text = "Open";
			this.openButton.Click += new System.EventHandler(this.openButton_Click);
			// 
			// loadButton
			// 
			this.loadButton.Enabled = false;
			this.loadButton.Location = new System.Drawing.Point(256, 360);
			this.loadButton.Name = "loadButton";
			this.loadButton.TabIndex = 4;
			this.loadButton.Text = "Reload";
			this.loadButton.Click += new System.EventHandler(this.loadButton_Click);
			// 
			// saveButton
			// 
			this.saveButton.Enabled = false;
			this.saveButton.Location = new System.Drawing.Point(400, 360);
			this.saveButton.Name = "saveButton";
			this.saveButton.TabIndex = 5;
			this.saveButton.Text = "Save";
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// transferButton
			// 
			this.transferButton.Location = new System.Drawing.Point(216, 120);
			this.transferButton.Name = "transferButton";
			this.transferButton.Size = new System.Drawing.Size(24, 32);
			this.transferButton.TabIndex = 6;
			this.transferButton.Text = ">";
			this.transferButton.Click += new System.EventHandler(this.transferButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.haloGlobalsListBox,
																					this.haloGlobalsDesc});
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(200, 344);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "All Halo Globals";
			// 
			// haloGlobalsListBox
			// 
			this.haloGlobalsListBox.DisplayMember = "name";
			this.haloGlobalsListBox.Location = new System.Drawing.Point(8, 24);
			this.haloGlobalsListBox.Name = "haloGlobalsListBox";
			this.haloGlobalsListBox.Size = new System.Drawing.Size(184, 229);
			this.haloGlobalsListBox.TabIndex = 14;
			this.haloGlobalsListBox.ValueMember = "name";
			this.haloGlobalsListBox.SelectedIndexChanged += new System.EventHandler(this.haloGlobalsListBox_SelectedIndexChanged);
			// 
			// haloGlobalsDesc
			// 
			this.haloGlobalsDesc.AcceptsReturn = true;
			this.haloGlobalsDesc.AutoSize = false;
			this.haloGlobalsDesc.Location = new System.Drawing.Point(8, 256);
			this.haloGlobalsDesc.Multiline = true;
			this.haloGlobalsDesc.Name = "haloGlobalsDesc";
			this.haloGlobalsDesc.Size = new System.Drawing.Size(184, 80);
			this.haloGlobalsDesc.TabIndex = 10;
			this.haloGlobalsDesc.Text = "Description of Selected Global";
			this.haloGlobalsDesc.TextChanged += new System.EventHandler(this.haloGlobalsDesc_TextChanged);
			// 
			// helpButton
			// 
			this.helpButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpButton.Location = new System.Drawing.Point(160, 360);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(24, 24);
			this.helpButton.TabIndex = 11;
			this.helpButton.Text = "?";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.xbeGlobalsListBox,
																					this.xbeGlobalsDesc});
			this.groupBox2.Location = new System.Drawing.Point(248, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(232, 344);
			this.groupBox2.TabIndex = 14;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Globals in XBE";
			// 
			// xbeGlobalsListBox
			// 
			this.xbeGlobalsListBox.Enabled = false;
			this.xbeGlobalsListBox.Location = new System.Drawing.Point(8, 24);
			this.xbeGlobalsListBox.Name = "xbeGlobalsListBox";
			this.xbeGlobalsListBox.Size = new System.Drawing.Size(216, 229);
			this.xbeGlobalsListBox.TabIndex = 15;
			this.xbeGlobalsListBox.SelectedIndexChanged += new System.EventHandler(this.xbeGlobalsListBox_SelectedIndexChanged);
			// 
			// xbeGlobalsDesc
			// 
			this.xbeGlobalsDesc.AcceptsReturn = true;
			this.xbeGlobalsDesc.AutoSize = false;
			this.xbeGlobalsDesc.Location = new System.Drawing.Point(8, 256);
			this.xbeGlobalsDesc.Multiline = true;
			this.xbeGlobalsDesc.Name = "xbeGlobalsDesc";
			this.xbeGlobalsDesc.Size = new System.Drawing.Size(216, 80);
			this.xbeGlobalsDesc.TabIndex = 14;
			this.xbeGlobalsDesc.Text = "Description of Selected Global";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(488, 389);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBox2,
																		  this.helpButton,
																		  this.groupBox1,
																		  this.transferButton,
																		  this.saveButton,
																		  this.loadButton,
																		  this.openButton});
			this.Name = "Form1";
			this.Text = "Halo Trained Editor";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Windows Forms dialogs such as OpenFileDialog need a single-threaded apartment thread.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		/// <summary>
		/// Each entry takes a display name, an address and a descriptive identifier, which becomes
		/// both its short name and its description. The list shows each entry through
		/// HALOGLOBAL.ToString, e.g. 'NEVER DIE (cheat_deathless_player)'.
		/// </summary>
		private void init_Halo_Globals()
		{
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"SPAWN COUNT", 0x207700, "player_spawn_count"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"SLOW FRATE", 0x207702, "framerate_throttle"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"LOCK FRATE", 0x2e3a38, "framerate_lock"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DEBUG FRATE", 0x2e3a3b, "debug_framerate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DISP FRATE", 0x2e3a3c, "display_framerate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DISP VBLANK", 0x2e3a3d, "display_vblank_deltas"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DISP PRECACHE", 0x2e3a3e, "display_precache_progress"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DEBUG NOCLIP", 0x2e34b2, "debug_no_frustum_clip"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DEBUG FRUSTUM", 0x2e34b3, "debug_frustum"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"RECOVER SAVE", 0x39ce2c, "recover_saved_games_hack"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"STRUCT PVS", 0x39cc15, "structures_use_pvs_for_vs"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"NEVER DIE", 0x2fab50, "cheat_deathless_player"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"FALL GUY", 0x2fab51, "cheat_jetpack"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"INFINITE AMMO", 0x2fab52, "cheat_infinite_ammo"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"INFINITE CLIP", 0x2fab59, "cheat_bottomless_clip"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"BUMP", 0x2fab53, "cheat_bump_possession"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"SUPER JUMP", 0x2fab54, "cheat_super_jump"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"REFLECT DAMAGE", 0x2fab55, "cheat_reflexive_damage_effects"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"MEDUSA", 0x2fab56, "cheat_medusa"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"OMNIPOTENT", 0x2fab57, "cheat_omnipotent"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"CHEAT CONTROL", 0x2fab58, "cheat_controller"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"CORPSE NONVIOLENT", 0x21f28f, "effects_corpse_nonviolent"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DBG SOUND CACHE", 0x39ce28, "debug_sound_cache"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DBG SOUND", 0x3a476e, "debug_sound"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DBG SND LOOP", 0x3a476d, "debug_looping_sound"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DBG SND CHAN", 0x3a476c, "debug_sound_channels"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"LOUD DIALOG", 0x3a476f, "loud_dialog_hack"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DIALOG GAIN", 0x1f35a0, "sound_gain_under_dialog"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"LIGHT BASE", 0x1fcbf4, "object_light_ambient_base"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"LIGHT SCALE", 0x1fcbf8, "object_light_ambient_scale"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"LIGHT 2 SCALE", 0x1fcbfc, "object_light_secondary_scale"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"LIGHT INTERPOLATE", 0x1fcc00, "object_light_interpolate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"RIDER EJECT", 0x1f76f9, "rider_ejection"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"STUN ENABLE", 0x39ce20, "stun_enable"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"MODEL COMPRESS", 0x204b6f, "model_animation_compression"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"SENSOR ALL", 0x2e4580, "debug_motion_sensor_draw_all_units"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"BREAK SURFACES", 0x1fbd0c, "breakable_surfaces"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"DECALS", 0x21f28e, "decals"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"WEATHER", 0x21f290, "weather"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"ENABLE CROUCH", 0x2e4681, "controls_enable_crouch"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"SWAP CONTROLS", 0x21f291, "controls_swapped"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"2X SPIN", 0x2e4682, "controls_enable_doubled_spin"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"SWAP 2X SPIN", 0x2e4683, "controls_swap_doubled_spin_state"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P0 YAW", 0x2e4684, "player0_look_yaw_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P1 YAW", 0x2e4688, "player1_look_yaw_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P2 YAW", 0x2e468c, "player2_look_yaw_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P3 YAW", 0x2e4690, "player3_look_yaw_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P0 PITCH", 0x2e4694, "player0_look_pitch_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P1 PITCH", 0x2e4698, "player1_look_pitch_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P2 PITCH", 0x2e469c, "player2_look_pitch_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"P3 PITCH", 0x2e46a0, "player3_look_pitch_rate"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"AUTOAIM", 0x21f292, "player_autoaim"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"MAGNETISM", 0x21f293, "player_magnetism"));
			haloGlobalsListBox.Items.Add(new HALOGLOBAL(
				"FAST CAMERA SWITCH", 0x2e46a4, "director_camera_switch_fast"));
			haloGlobalsListBox.Refresh();
		}

		/// <summary>
		/// Searches the catalog in order and returns the first entry with that address. It returns
		/// null when a slot holds an address the catalog lacks, such as 0 in a placeholder.
		/// </summary>
		HALOGLOBAL lookupHaloGlobalByAddr(ulong addr)
		{
			foreach(HALOGLOBAL g in haloGlobalsListBox.Items)
			{
				if (g.address == addr)
				{
					return g;
				}
			}
			return null;
		}

		/// <summary>
		/// Called after slot objects change in place, because the list box does not notice such
		/// edits.
		/// </summary>
		void Refresh_XBE_Displays()
		{
			// The selection handler dereferences SelectedItem, so it is only invoked when a slot
			// is selected; it rewrites the description box for the changed slot.
			if (xbeGlobalsListBox.SelectedItem != null)
			{
				xbeGlobalsListBox_SelectedIndexChanged(
					this, null);
			}
			// Repaints the list so that each slot's ToString text is drawn again.
			xbeGlobalsListBox.Refresh();
		}
	
		/// <summary>
		/// Returns true only when both a catalog entry and a slot are selected. Otherwise nothing
		/// changes and the form stays clean.
		/// </summary>
		private bool handleTransfer()
		{
			HALOGLOBAL clickedItem = (HALOGLOBAL) haloGlobalsListBox.SelectedItem;
			HALOGLOBAL replacedItem = (HALOGLOBAL) xbeGlobalsListBox.SelectedItem;
		
			if (clickedItem != null && replacedItem != null)
			{
				// The short name comes from the catalog's display name cut to 12 characters:
				// 'INFINITE AMMO' becomes 'INFINITE AMM', while 'NEVER DIE' is kept whole. The
				// result is also stored on the catalog entry.
				clickedItem.shortNameString = 
					new System.Text.StringBuilder(
						Helper.makeShortName(
							clickedItem.nameString.ToString(), 12));

				// The slot's name, the slot's short name and the catalog entry's short name all
				// become one StringBuilder instance, so an in-place edit through any of them shows
				// in the others. trim_XBE_Globals replaces the builder instead of editing it.
				replacedItem.nameString = clickedItem.shortNameString;
				replacedItem.address = clickedItem.address;
				replacedItem.shortNameString = clickedItem.shortNameString;
				replacedItem.descString = clickedItem.descString;
				gDirty = true;
				return true;
			}
			return false;
		
		}

		/// <summary>
		/// Cuts every slot name longer than maxSize down to its first maxSize characters, putting a
		/// new StringBuilder in place of the old one. Names at or under the limit are left alone.
		/// </summary>
		private void trim_XBE_Globals(int maxSize)
		{
			for (int i = 0; i < 10; i++)
			{
				int oldSize = 
					((HALOGLOBAL)xbeGlobalsListBox.Items[i]).nameString.Length;
			
				if (oldSize > maxSize)
				{
					String shortName = 
						((HALOGLOBAL)xbeGlobalsListBox.Items[i]).nameString.ToString();
					shortName = shortName.Remove(maxSize, oldSize-maxSize);
					
					((HALOGLOBAL)xbeGlobalsListBox.Items[i]).nameString
						= new System.Text.StringBuilder(shortName);
				}
			}
		}

		/// <summary>
		/// Computes the bytes the name zone takes: the stamp plus its null (23), then each name
		/// plus its null. While that total exceeds toSize, it trims the longest names by one
		/// character and recurses; only the outer call sets didResize. Example with ten
		/// 12-character names and toSize 142: 23+130=153, trimming to 11 gives 143, trimming to 10
		/// gives 133, which is returned.
		/// </summary>
		private int resize_XBE_Globals(int toSize, ref bool didResize)
		{
			//Returns size needed
		
			//Change the toSize parameter of this function to get bigger room
		
			int globalsSize = 
				Helper.fileSignature.Length+1;
			int maxLength = 0;
		
			for (int i = 0; i < 10; i++)
			{
				int size = (((HALOGLOBAL)xbeGlobalsListBox.Items[i]).nameString.Length);
				globalsSize += (size+1);
				if (size > maxLength)
				{
					maxLength = size;
				}
			}
		
			// Each pass lowers the cap to one below the current longest name.
			if (globalsSize > toSize)
			{
				bool throwAway = false;
				//Trim the string size down
				trim_XBE_Globals(maxLength-1);
				didResize = true;
				return resize_XBE_Globals(toSize, ref throwAway);
			}
		
			didResize = false;
			return globalsSize;
		}

		private void save_XBE_Globals()
		{
			bool resized = false;

			// The name zone starts at this fixed offset, the same one load_XBE_Globals reads from.
			gStream.Seek(0x1d8f2a, SeekOrigin.Begin);
			// The returned size is not used. The call matters because it trims the slot names
			// before they are written.
			resize_XBE_Globals(142, ref resized);
			if (resized)
			{
				// Names were shortened by replacing their builders, so the list and the
				// description are redrawn.
				Refresh_XBE_Displays();
			}
			
		
			//Write the data to the xbe in two parts
			//The first part is the 10 globals packed into string memory
		
			// Each character is written as its low byte, followed by a null terminator, and the
			// ten names follow one another with no gaps.
			for (int i = 0; i < 10; i++)
			{
				String thisOne = ((HALOGLOBAL)xbeGlobalsListBox.Items[i]).nameString.ToString();
				foreach (char c in thisOne)
				{
					gStream.WriteByte((byte)c);
				}
			
				//Trailing NULL byte terminates each globals' string
				gStream.WriteByte(0x00);
			}
		
			// The stamp follows the tenth name. load_XBE_Globals stops at the tenth null and never
			// reads it.
			foreach (char c in Helper.fileSignature)
			{
				gStream.WriteByte((byte)c);
			}
		
			//Still the same globals zone, NULLs and one more to pad it off
			gStream.WriteByte(0x00);
			// load_XBE_Globals also stops when it reads this 0xFF byte.
			gStream.WriteByte(0xFF);
		
			//Globals are packed, write the address of each pointed global entity
			gStream.Seek(0x1d9108, SeekOrigin.Begin);
		
			// Addresses go into a separate table of ten 4-byte entries, in the same order as the
			// names.
			for (int i = 0; i < 10; i++)
			{
				ulong addr = ((HALOGLOBAL)xbeGlobalsListBox.Items[i]).address;
			
				//Write one dword at a time
				for (int dwordByte = 0; dwordByte < 4; dwordByte++)
				{
					// Writes the low byte first and keeps only the low 32 bits: 0x2fab50 is
					// written as 50 AB 2F 00.
					ulong temp = (addr >> (8*(dwordByte))) & 0x000000FF;
					gStream.WriteByte((byte)temp);
				}
			}

			// Pushes buffered bytes to the file before the form is marked clean.
			gStream.Flush();
			gDirty = false;
	}

		/// <summary>
		/// Reverses save_XBE_Globals. It fills the ten existing slot objects in place, clearing
		/// each name builder before appending its bytes.
		/// </summary>
		private void load_XBE_Globals() 
		{
			int byteBuf;
			int strCounter;
			ulong byteFoundBuf = 0x00000000;
        
			gStream.Seek(0x1d8f2a, SeekOrigin.Begin);
		
			strCounter = 0;
        
			StringBuilder buf = ((HALOGLOBAL)xbeGlobalsListBox.Items[strCounter]).nameString;
			buf.Remove(0, buf.Length);
			// Reading ends at a 0xFF byte, at end of file, or at the tenth null. If 0xFF or end of
			// file comes first, the slots not reached keep their previous names.
			while ((byteBuf = gStream.ReadByte()) != 0xFF && byteBuf != -1)
			{
				if (byteBuf == 0x00)
				{
					strCounter++;
					if (strCounter == 10)
					{
						break;
					}
					buf = ((HALOGLOBAL)xbeGlobalsListBox.Items[strCounter]).nameString;
					buf.Remove(0, buf.Length);
				}
				else
				{
					// Each byte is taken as one character, matching the low-byte writes in save.
					buf.Append((char)byteBuf);
				}
			}
		
			gStream.Seek(0x1d9108, SeekOrigin.Begin);
		
			strCounter = 0;
		
			while (strCounter < 10)
			{
				byteFoundBuf = 0x00000000;
				for (int i = 0; i < 4; i++)
				{
					// Rebuilds each address from four bytes, low byte first, so 50 AB 2F 00 reads
					// back as 0x2FAB50.
					ulong temp = (ulong)(gStream.ReadByte()) << (i*8);
				
					byteFoundBuf |= temp;
				}
				((HALOGLOBAL)xbeGlobalsListBox.Items[strCounter]).address = byteFoundBuf;
				strCounter++;
			}

			// The slot list starts disabled and is enabled only once a file has been loaded.
			xbeGlobalsListBox.Enabled = true;
		
			Refresh_XBE_Displays();
			gDirty = false;

	} //load_XBE_Globals

		private void init_XBE_Globals()
		{
			//Initialize the globals
			for (int i = 0; i < 10; i++)
			{
				// Placeholders show 'NULL (NULL)' with address 0 until a file is loaded.
				xbeGlobalsListBox.Items.Add(new HALOGLOBAL());
			}
			gDirty = false;
	} //init_XBE_Globals

		private void openButton_Click(object sender, System.EventArgs e)
		{
			Stream newStream = null;
			OpenFileDialog openDialog = new OpenFileDialog();

			// Asks before discarding unsaved slot edits. If the user declines, the current file
			// stays open.
			if (gDirty && !Helper.getYesNoDialog("Warning", "You have unsaved changes. Are you sure you want to open a new file?"))
			{
				return;
			}

			openDialog.Filter = "XBE files (*.xbe)|*.xbe|All files (*.*)|*.*";
			openDialog.FilterIndex = 1;
			openDialog.ShowReadOnly = true;
			openDialog.RestoreDirectory = true;

			if (openDialog.ShowDialog() == DialogResult.OK)
			{
				// The open file's own stream would refuse a second one on it, so it is closed first.
				if (gStream is FileStream && ((FileStream)gStream).Name == openDialog.FileName)
				{
					gStream.Close();
					gStream = null;
				}
				// With the dialog's read-only box checked, the file is opened through the dialog
				// with no backup and Save stays off; otherwise a backup is made and the file is
				// opened for reading and writing.
				if (openDialog.ReadOnlyChecked)
				{
					newStream = openDialog.OpenFile();
				}
				else
				{
					// The backup name adds the current tick count and '.bak' to the full file
					// name, so each open makes a new copy.
					String fileName = openDialog.FileName;
					//Keep a backup copy before editing the file in place
					File.Copy(fileName, fileName + "." + DateTime.Now.Ticks.ToString() + ".bak", true);
					newStream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite);
				}

				if (Helper.checkSignature(newStream))
				{
					// The previous stream is closed only after the new one is accepted; a rejected
					// file is closed and the current one stays open.
					if (gStream != null)
					{
						gStream.Flush();
						gStream.Close();
					}
					gStream = newStream;
					loadButton.Enabled = true;
					saveButton.Enabled = newStream.CanWrite;
					// Loading replaces the slots and clears the dirty flag.
					load_XBE_Globals();
					return;
				}
				newStream.Close();
				Helper.MsgBox(0, "Unrecognized XBE, this is not a HALOHACKER Trainer", "Error", 0);
			}
		}

		private void saveButton_Click(object sender, System.EventArgs e)
		{
			save_XBE_Globals();
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			if (gHelpForm == null)
			{
				gHelpForm = new HelpForm();
			}
			gHelpForm.ShowDialog(this);
		}

		private void loadButton_Click(object sender, System.EventArgs e)
		{
			if (gDirty && !Helper.getYesNoDialog("Warning", "You have unsaved changes. Are you sure you want to reload the XBE?"))
			{
				return;
			}
			// Re-reads the slots from the same stream, so any unsaved transfers are lost.
			load_XBE_Globals();
		}

		private void haloGlobalsDesc_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
		
		}

		private void xbeGlobalsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HALOGLOBAL selected = (HALOGLOBAL) xbeGlobalsListBox.SelectedItem;
			// When a catalog entry has the same address, it supplies the description, because
			// slots read from a file keep 'NULL' or an older description. Otherwise the slot's own
			// text is shown, e.g. 'NULL, 0x0'.
			HALOGLOBAL found = lookupHaloGlobalByAddr(selected.address);
			if (found != null)
			{
				selected = found;
			}
			xbeGlobalsDesc.Text = selected.descString.ToString() + ", 0x" + selected.address.ToString("X");
		}

		private void haloGlobalsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			HALOGLOBAL selected = (HALOGLOBAL) haloGlobalsListBox.SelectedItem;
			// Shows the identifier and the address in uppercase hex, e.g. 'cheat_infinite_ammo,
			// 0x2FAB52'.
			haloGlobalsDesc.Text = selected.descString.ToString() + ", 0x" + selected.address.ToString("X");
		}

		private void transferButton_Click(object sender, System.EventArgs e)
		{
			// Slots are redrawn only when a transfer actually happened.
			if (handleTransfer())
			{
				Refresh_XBE_Displays();
			}
		}
	} //public class Form1
}
