/*
 * A Windows Forms user control that hosts a native particle-effect player, with a status bar
 * holding Stop, Play, Pause, Snapshot and Reset camera buttons plus particle-count, window-size
 * and time readouts. The constructor builds components and defaults, and Load then adds the
 * status-bar panels. After that the host calls InitializeText and InitializePlayer;
 * InitializePlayer creates the engine keyboard and player and starts a 40 ms timer. On each tick
 * RedrawAll renders and refreshes the readouts, but only once ExecutePlay has enabled rendering,
 * and KeyboardHandler then polls keys to move the camera. Mouse drags rotate or pan the camera,
 * and the wheel zooms.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VSDSupport;

namespace TestViewer
{
	/// <summary>
	/// Camera position (x, y, z) and rotation (rx, ry, rz), passed to the engine in that order by
	/// SetCamera(CameraProp).
	/// </summary>
	public class CameraProp
	{
		public float x;
		public float y;
		public float z;
		public float rx;
		public float ry;
		public float rz;
	}

	public enum RENDER_TYPE 
	{
		OPENGL = 3,
		DIRECT3D = 2,
		SOFTWARE = 1
	};
	/// <summary>
	/// Settings handed to the engine by InitializePlayer; effectName is also the base name of
	/// snapshot files.
	/// </summary>
	public class PlayerParams 
	{
		public VSDSupport.EffectLibrary effectLibrary;
		public string effectName;
		public int duration;
		public double caliber;
		public string colorString;
		public int renderType;
		public string particleLibraryFilename;
		public bool randomRotation;
	};
	/// <summary>
	/// Tooltip strings for the five button panels, copied into the control by InitializeText.
	/// </summary>
	public class TextDescriptor 
	{
		public TextDescriptor() 
		{
			stopTooltip = "";
			playTooltip = "";
			pauseTooltip = "";
			snapshotTooltip = "";
			resetCameraTooltip = "";
		}
		public String stopTooltip;
		public String playTooltip;
		public String pauseTooltip;
		public String snapshotTooltip;
		public String resetCameraTooltip;
	};

	/// <summary>
	/// Per-key state kept across timer ticks by UpdateKeyboardControl: pressed says whether to move
	/// on this tick, strength multiplies the 10-unit step, delay counts the ticks in which a new
	/// press raises strength, and lastPressed records that the key was down on the previous shifted
	/// tick.
	/// </summary>
	public class KeyboardControl
	{
		public KeyboardControl()
		{
			pressed = false;
			lastPressed = false;
			delay = 0;
			strength = 0;
		}
		public bool lastPressed;
		public bool pressed;
		public int  delay;
		public int  strength;
	};

	/// <summary>
	/// Summary description for TestViewerControl.
	/// </summary>
	public partial class TestViewerControl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		public Infragistics.Win.UltraWinStatusBar.UltraStatusBar ultraStatusBar1;
		/// <summary>
		/// The same panel objects added to the status bar, in key order; indexes 0 to 4 are the
		/// buttons that get tooltips.
		/// </summary>
		private Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] panel;

		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Timer timer1;
		/// <summary>
		/// Both pointers are set by InitializePlayer; player stays null until then, and the mouse
		/// handlers, Execute methods and RedrawAll check it before calling the engine.
		/// </summary>
		private unsafe MiveBex_Framework.Hardware.Keyboard* keyboard;
		private unsafe MiveBex_Fireworks.PlayerEngine.ShowPlayer* player;

		PlayerParams @params;
		TextDescriptor texts;

		/// <summary>
		/// -1 means no drag, 1 a left-button rotate drag, 2 a right-button pan drag; oldX and oldY
		/// hold the last pointer position so each move applies only the new delta.
		/// </summary>
		int mouseToolActive;
		int oldX;
		int oldY;
		/// <summary>
		/// Stays false until ExecutePlay, so RedrawAll renders nothing before the first Play.
		/// </summary>
		bool refreshActive;
		/// <summary>
		/// When false, the time readout is forced to 00:00:00; RedrawAll clears it when the effect
		/// ends.
		/// </summary>
		bool showClock;
		/// <summary>
		/// Counts idle ticks with no particles before RedrawAll rewinds the effect.
		/// </summary>
		int hiddenCount;

		/// <summary>
		/// Numpad rotation flags, overwritten on every tick with the current key state, with no
		/// shift or repeat logic.
		/// </summary>
		private bool rotUpPressed;
		private bool rotDownPressed;
		private bool rotLeftPressed;
		private bool rotRightPressed;

		private KeyboardControl upControl;
		private KeyboardControl downControl;
		private KeyboardControl leftControl;
		private KeyboardControl rightControl;
		private KeyboardControl zoomInControl;
		private KeyboardControl zoomOutControl;

		/// <summary>
		/// If either initializer throws, Dispose(true) releases what was already created before the
		/// exception propagates.
		/// </summary>
		public TestViewerControl()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				this.InitializeVariables();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					this.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Sets defaults before Load and InitializePlayer run; the six KeyboardControl objects must
		/// exist before the first timer tick.
		/// </summary>
		private void InitializeVariables() 
		{
			unsafe 
			{
				player = null;
				rotUpPressed = false;
				rotDownPressed = false;
				rotLeftPressed = false;
				rotRightPressed = false;
				mouseToolActive = -1;
				refreshActive = false;
				@params = null;
				texts = new TextDescriptor();
				hiddenCount = 0;
				upControl = new KeyboardControl();
				downControl = new KeyboardControl();
				leftControl = new KeyboardControl();
				rightControl = new KeyboardControl();
				zoomInControl = new KeyboardControl();
				zoomOutControl = new KeyboardControl();
			}
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ultraStatusBar1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
			this.imageList1 = new System.Windows.Forms.ImageList( this.components );
			this.timer1 = new System.Windows.Forms.Timer( this.components );
			this.SuspendLayout();
			// 
			// ultraStatusBar1
			// 
			this.ultraStatusBar1.Location = new System.Drawing.Point( 0, 401 );
			this.ultraStatusBar1.Name = "ultraStatusBar1";
			this.ultraStatusBar1.Size = new System.Drawing.Size(512, 23);
			this.ultraStatusBar1.TabIndex = 0;
			this.ultraStatusBar1.ButtonClick += new Infragistics.Win.UltraWinStatusBar.PanelEventHandler( this.ultraStatusBar1_ButtonClick );
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// timer1
			// 
			this.timer1.Interval = 40;
			this.timer1.Tick += new System.EventHandler( this.timer1_Tick );
			// 
			// TestViewerControl
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.Controls.Add( this.ultraStatusBar1 );
			this.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)) );
			this.Name = "TestViewerControl";
			this.Size = new System.Drawing.Size( 512, 424 );
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler( this.TestViewerControl_MouseWheel );
			this.Load += new System.EventHandler( this.TestViewerControl_Load );
			this.MouseDown += new System.Windows.Forms.MouseEventHandler( this.TestViewerControl_MouseDown );
			this.MouseMove += new System.Windows.Forms.MouseEventHandler( this.TestViewerControl_MouseMove );
			this.Resize += new System.EventHandler( this.TestViewerControl_Resize );
			this.KeyUp += new System.Windows.Forms.KeyEventHandler( this.TestViewerControl_KeyUp );
			this.Paint += new System.Windows.Forms.PaintEventHandler( this.TestViewerControl_Paint );
			this.MouseUp += new System.Windows.Forms.MouseEventHandler( this.TestViewerControl_MouseUp );
			this.KeyDown += new System.Windows.Forms.KeyEventHandler( this.TestViewerControl_KeyDown );
			this.ResumeLayout( false );

		}
		#endregion

		private void TestViewerControl_Load(object sender, System.EventArgs e)
		{
			// Panels are built here, so anything that indexes panel or the status-bar panels works
			// only after Load.
			InitializeStatusBar();
		}

		private void InitializeStatusBar()
		{
			// Parallel arrays; their positions fix the indexes used elsewhere, such as 5 for
			// particles, 6 for window size and 7 for time.
			String[] keys = { "stop", "play", "pause", "captureSnapshot", "resetCamera",
								"particleCount", "windowSize", "currentTime" };
			String[] captions = { "Stop", "Play", "Pause", "Snapshot", "Reset camera",
									"Particles: 0", "", "Time: 00:00:00" };

			panel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[keys.Length];
			for ( int i = 0; i < keys.Length; i++ ) 
			{
				panel[i] = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
				panel[i].Key = keys[i];
				panel[i].Text = captions[i];
				panel[i].AutoSize = StatusBarPanelAutoSize.Contents;
				this.ultraStatusBar1.Panels.Add( panel[i] );
			}
			RefreshWindowSize();
		}

		private void TestViewerControl_Resize(object sender, System.EventArgs e)
		{
			// Resize can fire before Load has built the panels, when Panels[6] does not exist yet.
			if ( panel != null ) 
			{
				RefreshWindowSize();
			}
		}

		private void TestViewerControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			unsafe 
			{
				// Drags start only once a player exists; other buttons leave mouseToolActive
				// unchanged.
				if (player!=null) 
				{
					if (e.Button==MouseButtons.Left) 
					{
						mouseToolActive = 1;
						oldX = e.X;
						oldY = e.Y;
					} 
					else if (e.Button==MouseButtons.Right) 
					{
						mouseToolActive = 2;
						oldX = e.X;
						oldY = e.Y;
					}
				}
			}
		}

		private void TestViewerControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			unsafe 
			{
				if (player!=null) 
				{
					if (mouseToolActive == 1)
					{
						// Each 5 pixels of movement is one unit of rotation, e.g. dragging 25 px
						// right and 10 px down passes 2 on the first axis and 5 on the second.
						MiveBex_Fireworks.PlayerEngine.Wrapper.CameraRotateRelative(
							player, (e.Y-oldY)/5.0f, (e.X-oldX)/5.0f, 0.0f);
						oldX = e.X;
						oldY = e.Y;
					} 
					else if (mouseToolActive==2) 
					{
						// oldX - e.X makes a rightward drag a negative x step, while a downward
						// drag gives a positive y step.
						MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
							player, oldX-e.X, e.Y-oldY, 0);
						oldX = e.X;
						oldY = e.Y;
					}
				}
			}
		}

		private void TestViewerControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mouseToolActive = -1;
		}

		private void TestViewerControl_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			unsafe 
			{
				if (player!=null) 
				{
					// The raw wheel delta is the z step, so one notch of a standard wheel moves by
					// 120.
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
						player, 0, 0, e.Delta);
				}
			}
		}

		/// <summary>
		/// Keys are read by polling in KeyboardHandler on each tick, not through these events.
		/// </summary>
		private void TestViewerControl_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{			
		}

		private void TestViewerControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{			
		}

		/// <summary>
		/// Reached only through RedrawAll, which has already checked that player is not null.
		/// </summary>
		private unsafe void RefreshParticleCount()
		{
			MiveBex_Fireworks.ParticleEngine.ParticleManager* man;
			man = player->particleManager;
			int count = MiveBex_Fireworks.ParticleEngine.Wrapper.GetSimpleCount( man ) + 
						MiveBex_Fireworks.ParticleEngine.Wrapper.GetComplexCount( man );
			this.ultraStatusBar1.Panels[5].Text = "Particles: " + Convert.ToString(count);
		}
		private void RefreshWindowSize()
		{
			// The status bar's height is subtracted to report the render area, e.g. a 512x424
			// client gives "Window Size: 512x401".
			int width = this.ClientSize.Width;
			int height = this.ClientSize.Height;
			this.ultraStatusBar1.Panels[6].Text = "Window Size: " +
				Convert.ToString( width ) + "x" + Convert.ToString( height - ultraStatusBar1.Height );
		}
		private unsafe void RefreshCurrentTime()
		{
			// Frames are counted at 30 per second, so they run 0 to 29; e.g. 75500 ms gives
			// totalSeconds 75, frames 500*30/1000 = 15, seconds 15, minutes 1, shown as
			// "01:15:15"; minutes wrap at 60.
			Int32 milliseconds = player->timeMS;
			Int32 totalSeconds = milliseconds / 1000;
			Int32 frames = (milliseconds - totalSeconds*1000) * 30 / 1000;
			Int32 seconds = totalSeconds % 60;
			Int32 minutes = (milliseconds / 60000) % 60;
			String minString;
			String secString;
			String frameString;

			if ( !this.showClock ) 
			{
				frames = 0;
				seconds = 0;
				minutes = 0;
			}

			if ( frames < 10 )
				frameString = "0" + Convert.ToString( frames );
			else
				frameString = Convert.ToString( frames );
			if ( seconds < 10 )
				secString = "0" + Convert.ToString( seconds );
			else
				secString = Convert.ToString( seconds );
			if ( minutes < 10 )
				minString = "0" + Convert.ToString( minutes );
			else
				minString = Convert.ToString( minutes );

			this.ultraStatusBar1.Panels[7].Text = "Time: " + minString + ":" + secString +
				":" + frameString;
		}
		/// <summary>
		/// The status bar is repainted explicitly after its panel texts change.
		/// </summary>
		private void RefreshStatusBar()
		{
			RefreshParticleCount();
			RefreshWindowSize();
			RefreshCurrentTime();
			this.ultraStatusBar1.Refresh();
		}

		/// <summary>
		/// With shift held, each new press moves once instead of repeating: the first tick of a
		/// press sets pressed, and held ticks clear it and count delay down. A press within DELAY
		/// (20) ticks of the previous one raises strength, so three quick taps move 10, 20, then 30
		/// units, while a later tap starts again at 1.
		/// </summary>
		private void UpdateKeyboardControl( KeyboardControl keyboardControl, 
			bool shift, bool pressed )
		{
			const bool SHIFTED = true;
			const int DELAY = 20;

			if ( shift ) 
			{
				if ( pressed ) 
				{
					if ( keyboardControl.lastPressed == SHIFTED ) 
					{
						keyboardControl.pressed = false;
						if ( keyboardControl.delay > 0 )
							keyboardControl.delay--;
					}
					else 
					{
						keyboardControl.pressed = true;
						keyboardControl.lastPressed = true;
						if ( keyboardControl.delay > 0 )
							keyboardControl.strength++;
						else
							keyboardControl.strength = 1;
						keyboardControl.delay = DELAY;
					}
				}
				else 
				{
					keyboardControl.pressed = false;
					keyboardControl.lastPressed = false;
					if ( keyboardControl.delay > 0 )
						keyboardControl.delay--;
				}
			}
			else // NOT_SHIFTED 
			{
				// Without shift, the key moves every tick it is held, at strength 1, and any
				// pending tap sequence is discarded.
				keyboardControl.pressed = pressed;
				keyboardControl.strength = 1;
				keyboardControl.delay = 0;
			}
		}

		/// <summary>
		/// Runs only from the timer, which InitializePlayer enables after creating keyboard and
		/// player. Nothing is polled while the control lacks focus.
		/// </summary>
		private unsafe void KeyboardHandler()
		{
			if ( this.Focused ) 
			{
				bool shift_state;

				// Poll the state of the keyboard for movement.
				MiveBex_Fireworks.PlayerEngine.Wrapper.PollKeyboard( keyboard );
				// Only the left shift key switches the arrow and page keys to tap mode.
				shift_state = MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
					MiveBex_Framework.Hardware.LOCK_KEYS.LSHIFT_KEY );
				UpdateKeyboardControl( upControl, shift_state, 
					MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
						MiveBex_Framework.Hardware.LOCK_KEYS.UP_ARROW_KEY ) );
				UpdateKeyboardControl( downControl, shift_state, 
					MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
						MiveBex_Framework.Hardware.LOCK_KEYS.DOWN_ARROW_KEY ) );
				UpdateKeyboardControl( leftControl, shift_state, 
					MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
						MiveBex_Framework.Hardware.LOCK_KEYS.LEFT_ARROW_KEY ) );
				UpdateKeyboardControl( rightControl, shift_state, 
					MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
						MiveBex_Framework.Hardware.LOCK_KEYS.RIGHT_ARROW_KEY ) );
				UpdateKeyboardControl( zoomInControl, shift_state, 
					MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
						MiveBex_Framework.Hardware.LOCK_KEYS.PAGE_UP_KEY ) );
				UpdateKeyboardControl( zoomOutControl, shift_state, 
					MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
						MiveBex_Framework.Hardware.LOCK_KEYS.PAGE_DOWN_KEY ) );
				rotUpPressed = MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
					MiveBex_Framework.Hardware.LOCK_KEYS.NUMPAD_8_KEY );
				rotDownPressed = MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
					MiveBex_Framework.Hardware.LOCK_KEYS.NUMPAD_2_KEY );
				rotLeftPressed = MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
					MiveBex_Framework.Hardware.LOCK_KEYS.NUMPAD_4_KEY );
				rotRightPressed = MiveBex_Fireworks.PlayerEngine.Wrapper.IsKeyPressed( keyboard, 
					MiveBex_Framework.Hardware.LOCK_KEYS.NUMPAD_6_KEY );
		
				// Each active direction applies strength times 10 units on its axis; opposite keys
				// held together cancel out.
				if ( upControl.pressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
						player, 0, upControl.strength * 10.0f, 0);
				}
				if ( downControl.pressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
						player, 0, downControl.strength * -10.0f, 0);
				}
				if ( leftControl.pressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
						player, leftControl.strength * -10.0f, 0, 0);
				}
				if ( rightControl.pressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
						player, rightControl.strength * 10.0f, 0, 0 );
				}
				// Numpad rotation always turns 10 units per tick, no matter the shift state.
				if ( rotUpPressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraRotateRelative(
						player, 10.0f, 0.0f, 0.0f);
				}
				if ( rotDownPressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraRotateRelative(
						player, -10.0f, 0.0f, 0.0f);
				}
				if ( rotLeftPressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraRotateRelative(
						player, 0.0f, 10.0f, 0.0f);
				}
				if ( rotRightPressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraRotateRelative(
						player, 0.0f, -10.0f, 0.0f);
				}
				if ( zoomInControl.pressed ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
						player, 0.0f, 0.0f, zoomInControl.strength * 10.0f );
				}
				if ( zoomOutControl.pressed ) 
				{							 
					MiveBex_Fireworks.PlayerEngine.Wrapper.CameraMoveRelative(
						player, 0.0f, 0.0f, zoomOutControl.strength * -10.0f );
				}
			}
		}

		// Set the strings for the status bar's tool tips.
		public void InitializeText( TextDescriptor text )
		{
			// The caller's strings are copied into a new descriptor; a null string in text makes
			// String.Copy throw.
			texts = new TextDescriptor();

			texts.pauseTooltip = String.Copy( text.pauseTooltip );
			texts.playTooltip = String.Copy( text.playTooltip );
			texts.resetCameraTooltip = String.Copy( text.resetCameraTooltip );
			texts.snapshotTooltip = String.Copy( text.snapshotTooltip );
			texts.stopTooltip = String.Copy( text.stopTooltip );

			// Indexes 0 to 4 match the key order from InitializeStatusBar, and panel is set only
			// after Load.
			panel[0].ToolTipText = texts.stopTooltip;
			panel[1].ToolTipText = texts.playTooltip;
			panel[2].ToolTipText = texts.pauseTooltip;
			panel[3].ToolTipText = texts.snapshotTooltip;
			panel[4].ToolTipText = texts.resetCameraTooltip;
		}

		// Create the player on this window and load the effect into it.
		public unsafe void InitializePlayer( PlayerParams playerParams )
		{
			// @params is kept because ExecuteSnapshot later uses effectName.
			@params = playerParams;
			keyboard = MiveBex_Fireworks.PlayerEngine.Wrapper.CreateKeyboard();
			player = MiveBex_Fireworks.PlayerEngine.Wrapper.CreatePlayer( this.Handle,
				@params.renderType, @params.particleLibraryFilename );
			MiveBex_Fireworks.PlayerEngine.Wrapper.LoadEffect( player, @params.effectName, @params.duration,
				@params.caliber, @params.colorString, @params.randomRotation );
			// The timer is enabled only here, so ticks that dereference player or keyboard cannot
			// run before they are created.
			this.timer1.Enabled = true;
		}

		// Play the effect from the beginning.
		public unsafe void ExecutePlay()
		{
			MiveBex_Fireworks.PlayerEngine.ShowPlayer* p = player;
			if ( p != null ) 
			{
				// Rewinding to zero, showing the clock and enabling rendering make the next tick
				// draw the effect from its start.
				MiveBex_Fireworks.PlayerEngine.Wrapper.SetTime( p, 0 );
				this.showClock = true;
				this.refreshActive = true;
				this.Invalidate();
			}
		}

		// Stop playing the effect.
		public unsafe void ExecuteStop()
		{
			MiveBex_Fireworks.PlayerEngine.ShowPlayer* p = player;
			if ( p != null ) 
			{
				MiveBex_Fireworks.PlayerEngine.Wrapper.StopPlay( p );
			}
		}

		// Save the view as a bitmap named after the effect in the current folder.
		public unsafe void ExecuteSnapshot()
		{
			MiveBex_Fireworks.PlayerEngine.ShowPlayer* p = player;
			if ( p != null ) 
			{
				// Only the area above the status bar is captured, copied from the screen at the
				// control's client origin.
				Size size = new Size( this.ClientSize.Width, this.ClientSize.Height - ultraStatusBar1.Height );
				Bitmap bitmap = new Bitmap( size.Width, size.Height );
				Graphics graphics = Graphics.FromImage( bitmap );
				graphics.CopyFromScreen( this.PointToScreen( Point.Empty ), Point.Empty, size );
				graphics.Dispose();
				// Saved under the effect's name in the current working folder as a BMP file.
				bitmap.Save( @params.effectName + ".bmp", System.Drawing.Imaging.ImageFormat.Bmp );
				bitmap.Dispose();
			}
		}

		// Put the camera back where it was placed.
		public unsafe void ExecuteResetCamera()
		{
			MiveBex_Fireworks.PlayerEngine.ShowPlayer* p = player;
			if ( p != null ) 
			{
				MiveBex_Fireworks.PlayerEngine.Wrapper.ResetCamera( p );
			}
		}

		// Either pause or continue playing the effect from the current timestamp.
		public unsafe void ExecutePause()
		{
			MiveBex_Fireworks.PlayerEngine.ShowPlayer* p = player;
			if ( p != null ) 
			{
				// Only states 3 and 1 are toggled; in any other state the button does nothing.
				if ( p->playState == 3 ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.PausePlay( p );
				}
				else if ( p->playState == 1 ) 
				{
					MiveBex_Fireworks.PlayerEngine.Wrapper.ResumePlay( p );
				}
			}
		}

		public unsafe void SetCamera(CameraProp prop)
		{
			MiveBex_Fireworks.PlayerEngine.ShowPlayer* p = player;
			if ( p != null ) 
			{
				MiveBex_Fireworks.PlayerEngine.Wrapper.SetCamera( p, prop.x, prop.y, prop.z, prop.rx, prop.ry, prop.rz );
			}
		}

		public unsafe void SetCamera(Single x, Single y, Single z, Single rx, Single ry, Single rz)
		{
			MiveBex_Fireworks.PlayerEngine.ShowPlayer* p = player;
			if ( p != null ) 
			{
				MiveBex_Fireworks.PlayerEngine.Wrapper.SetCamera( p, x, y, z, rx, ry, rz );
			}
		}

		// Force the particle manager to redraw the scene. We only redraw the scene
		// when we need to in order to reduce CPU and GPU load.
		public unsafe void RedrawAll()
		{
			// Called on each timer tick; it does nothing until a player exists and ExecutePlay has
			// set refreshActive.
			if ( ( this.player != null ) && ( this.refreshActive ) ) 
			{
				MiveBex_Fireworks.ParticleEngine.ParticleManager* man;
				Int32 count1;
				Int32 count2;
	
				// Find out the number of particles before the timer
				// event typically creates a new particle.
				man = player->particleManager;
				// Counts taken before and after Render show whether the effect has just run out of
				// particles.
				count1 = MiveBex_Fireworks.ParticleEngine.Wrapper.GetSimpleCount( man ) + 
						 MiveBex_Fireworks.ParticleEngine.Wrapper.GetComplexCount( man );
	
				// Since we are not relying on Windows to call Paint, we need to tell
				// OpenGL that everything is new (since we don't know if/what the
				// window manager changed).
				MiveBex_Fireworks.PlayerEngine.Wrapper.SetViewport( this.player, -1 );
				// Set on every render so the engine treats the viewport as new each frame.
				player->resolutionChanged = true;

				MiveBex_Fireworks.PlayerEngine.Wrapper.Render( this.player );
	
				// Find out the second set of counts.
				count2 = MiveBex_Fireworks.ParticleEngine.Wrapper.GetSimpleCount( man ) + 
						 MiveBex_Fireworks.ParticleEngine.Wrapper.GetComplexCount( man );
				// In state 2 the clock is hidden; otherwise, having particles before the render
				// and none after marks the end of the effect and hides the clock.
				if ( player->playState == 2 ) 
				{
					this.showClock = false;
				}
				else if ( count1 != 0 ) 
				{
					if ( count2 == 0 )
						this.showClock = false;
				}
				else if ( ( count2 == 0 ) && !this.showClock ) 
				{
					// After 20 such ticks (about 0.8 s at the 40 ms interval) playback is stopped,
					// rewound to zero and the clock shown again.
					if ( ++this.hiddenCount >= 20 ) 
					{
						this.hiddenCount = 0;
						this.showClock = true;
						MiveBex_Fireworks.PlayerEngine.Wrapper.StopPlay( player );
						MiveBex_Fireworks.PlayerEngine.Wrapper.SetTime( player, 0 );
					}
				}

				// Make the status bar updated too.
				RefreshStatusBar();
			}
		}

		private void TestViewerControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		/// <summary>
		/// Disabling and re-enabling the timer restarts the 40 ms interval after the work is done,
		/// so a slow render is not followed at once by another tick.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			this.timer1.Enabled = false;
			RedrawAll();
			KeyboardHandler();
			this.timer1.Enabled = true;
		}

		private void ultraStatusBar1_ButtonClick(object sender, Infragistics.Win.UltraWinStatusBar.PanelEventArgs e)
		{
			// Keys match those set in InitializeStatusBar; clicks on the readout panels match no
			// key and do nothing.
			if ( e.Panel.Key.Equals( "stop" ) ) 
			{
				ExecuteStop();
			}
			if ( e.Panel.Key.Equals( "play" ) ) 
			{
				ExecutePlay();
			}
			if ( e.Panel.Key.Equals( "pause" ) ) 
			{
				ExecutePause();
			}
			if ( e.Panel.Key.Equals( "captureSnapshot" ) ) 
			{
				ExecuteSnapshot();
			}
			if ( e.Panel.Key.Equals( "resetCamera" ) ) 
			{
				ExecuteResetCamera();
			}
		}
	}
}
