/*
 * Drives TestViewerControl the way a host does and checks the status bar readouts and the player's
 * camera. Helpers show the control on a form and load an effect. They raise its protected mouse,
 * panel and timer handlers by reflection and feed keys through the application's message filters.
 * Play-time tests sleep for real milliseconds, so they assert only that readouts moved or held.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using MiveBex_Fireworks.PlayerEngine;
using TestViewer;
using Xunit;

public unsafe class TestViewerControlTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets a fresh form.
	/// </summary>
	Form form = new Form();

	// The control as a host places it: docked, then loaded when its form shows.
	TestViewerControl Host()
	{
		TestViewerControl viewer = new TestViewerControl();
		viewer.Dock = DockStyle.Fill;
		form.Controls.Add( viewer );
		form.Show();
		return viewer;
	}

	TestViewerControl Load( string effectName, int duration )
	{
		TestViewerControl viewer = Host();
		PlayerParams playerParams = new PlayerParams();
		playerParams.effectName = effectName;
		playerParams.duration = duration;
		playerParams.caliber = 3;
		playerParams.colorString = "red";
		viewer.InitializePlayer( playerParams );
		return viewer;
	}

	// Mono's reflection can't read a pointer field, so the field is read by IL.
	static ShowPlayer* Player( TestViewerControl viewer )
	{
		// The final true skips visibility checks, letting the emitted IL load the control's
		// private player field.
		DynamicMethod read = new DynamicMethod( "ReadPlayer", typeof( IntPtr ), new[] { typeof( TestViewerControl ) },
			typeof( TestViewerControl ), true );
		ILGenerator il = read.GetILGenerator();
		il.Emit( OpCodes.Ldarg_0 );
		il.Emit( OpCodes.Ldfld, typeof( TestViewerControl ).GetField( "player", BindingFlags.NonPublic | BindingFlags.Instance ) );
		il.Emit( OpCodes.Ret );
		// Invoke returns the field boxed as IntPtr, which is then cast back to a pointer.
		return (ShowPlayer*)(IntPtr)read.Invoke( null, new object[] { viewer } );
	}

	static float[] Position( ShowPlayer* p )
	{
		return new float[] { p->camera.x, p->camera.y, p->camera.z, p->camera.rx, p->camera.ry, p->camera.rz };
	}

	static string Readout( TestViewerControl viewer, int index )
	{
		// Going by the expected texts, panel 5 shows particles, 6 the window size and 7 the time.
		return viewer.ultraStatusBar1.Panels[index].Text;
	}

	static void Raise( Control control, string method, EventArgs e )
	{
		control.GetType().GetMethod( method, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( control, new object[] { e } );
	}

	// Clicks a status bar button: 0 stop, 1 play, 2 pause, 3 snapshot, 4 reset camera.
	static void Click( TestViewerControl viewer, int index )
	{
		// UltraStatusBar.OnPanelClick raises ButtonClick with the clicked panel cast to
		// UltraStatusPanel.
		Raise( viewer.ultraStatusBar1, "OnPanelClick", new StatusBarPanelClickEventArgs(
			viewer.ultraStatusBar1.Panels[index], MouseButtons.Left, 1, 0, 0 ) );
	}

	static void Drag( TestViewerControl viewer, MouseButtons button, int x, int y, int toX, int toY )
	{
		Raise( viewer, "OnMouseDown", new MouseEventArgs( button, 1, x, y, 0 ) );
		// A single move makes each drag one delta, so (10,10) to (30,60) is 20 across and 50 down.
		Raise( viewer, "OnMouseMove", new MouseEventArgs( button, 0, toX, toY, 0 ) );
		Raise( viewer, "OnMouseUp", new MouseEventArgs( button, 1, toX, toY, 0 ) );
	}

	static void Key( TestViewerControl viewer, Keys key, bool down )
	{
		// 0x100 and 0x101 are key-down and key-up, and Application.FilterMessage hands the message
		// to added filters such as KeyboardFilter, which record the key.
		Message message = Message.Create( viewer.Handle, down ? 0x100 : 0x101, (IntPtr)key, IntPtr.Zero );
		Application.FilterMessage( ref message );
	}

	static void Tick( TestViewerControl viewer )
	{
		// Runs the timer handler at once, so the test picks the moment keys are polled.
		typeof( TestViewerControl ).GetMethod( "timer1_Tick", BindingFlags.NonPublic | BindingFlags.Instance )
			.Invoke( viewer, new object[] { null, EventArgs.Empty } );
	}

	[Fact]
	public void TooltipsLandOnTheButtons()
	{
		TestViewerControl viewer = Host();
		TextDescriptor texts = new TextDescriptor();
		texts.stopTooltip = "Stop";
		texts.playTooltip = "Play";
		texts.pauseTooltip = "Pause";
		texts.snapshotTooltip = "Snapshot";
		texts.resetCameraTooltip = "Reset";
		viewer.InitializeText( texts );
		string[] tooltips = new string[5];
		for ( int i = 0; i < 5; i++ )
		{
			tooltips[i] = viewer.ultraStatusBar1.Panels[i].ToolTipText;
		}
		Assert.Equal( new[] { "Stop", "Play", "Pause", "Snapshot", "Reset" }, tooltips );
	}

	[Fact]
	public void PlayButtonRunsTheTimeAndParticleReadouts()
	{
		TestViewerControl viewer = Load( "Peony", 10000 );
		Click( viewer, 1 );
		// By Render's formula with caliber 3 and 10000 ms, time 0 gives 1 + 300 = 301 particles
		// and 100 ms gives 1 + 297 = 298, so the counts differ.
		viewer.RedrawAll();
		string particles = Readout( viewer, 5 );
		Thread.Sleep( 100 );
		viewer.RedrawAll();
		Assert.NotEqual( "Time: 00:00:00", Readout( viewer, 7 ) );
		Assert.NotEqual( "Particles: 0", Readout( viewer, 5 ) );
		Assert.NotEqual( particles, Readout( viewer, 5 ) );
	}

	[Fact]
	public void PauseButtonHoldsAndResumesAndStopButtonStops()
	{
		TestViewerControl viewer = Load( "Peony", 10000 );
		Click( viewer, 1 );
		Thread.Sleep( 100 );
		Click( viewer, 2 );
		viewer.RedrawAll();
		string paused = Readout( viewer, 7 );
		Thread.Sleep( 100 );
		viewer.RedrawAll();
		Assert.Equal( paused, Readout( viewer, 7 ) );

		// The pause button toggles, so a second press resumes the time.
		Click( viewer, 2 );
		Thread.Sleep( 100 );
		viewer.RedrawAll();
		Assert.NotEqual( paused, Readout( viewer, 7 ) );

		Click( viewer, 0 );
		viewer.RedrawAll();
		Assert.Equal( "Particles: 0", Readout( viewer, 5 ) );
		Assert.Equal( "Time: 00:00:00", Readout( viewer, 7 ) );
	}

	[Fact]
	public void ShortEffectDiesOutThenReplaysTwentyFramesLater()
	{
		TestViewerControl viewer = Load( "Peony", 50 );
		// The 50 ms effect ends during the 100 ms sleep, and the time readout is expected back at
		// zero.
		viewer.ExecutePlay();
		viewer.RedrawAll();
		Thread.Sleep( 100 );
		viewer.RedrawAll();
		Assert.Equal( "Time: 00:00:00", Readout( viewer, 7 ) );
		// No particles are expected for twenty more frames, then the replay on the twenty-first.
		for ( int frame = 0; frame < 20; frame++ )
		{
			viewer.RedrawAll();
			Assert.Equal( "Particles: 0", Readout( viewer, 5 ) );
		}
		viewer.RedrawAll();
		Assert.NotEqual( "Particles: 0", Readout( viewer, 5 ) );
	}

	[Fact]
	public void SetCameraPlacesTheCameraAndResetCameraReturnsThere()
	{
		TestViewerControl viewer = Load( "Peony", 1000 );
		viewer.SetCamera( 1, 2, 3, 4, 5, 6 );
		Assert.Equal( new float[] { 1, 2, 3, 4, 5, 6 }, Position( Player( viewer ) ) );
		CameraProp prop = new CameraProp();
		prop.x = 10;
		prop.y = 20;
		prop.z = 30;
		prop.rx = 40;
		prop.ry = 50;
		prop.rz = 60;
		viewer.SetCamera( prop );
		Drag( viewer, MouseButtons.Left, 0, 0, 50, 50 );
		Assert.NotEqual( new float[] { 10, 20, 30, 40, 50, 60 }, Position( Player( viewer ) ) );
		// Reset returns to the latest SetCamera position, from the CameraProp overload, not the
		// first call.
		Click( viewer, 4 );
		Assert.Equal( new float[] { 10, 20, 30, 40, 50, 60 }, Position( Player( viewer ) ) );
	}

	[Fact]
	public void LeftDragRotatesRightDragPansWheelZooms()
	{
		TestViewerControl viewer = Load( "Peony", 1000 );
		Drag( viewer, MouseButtons.Left, 10, 10, 30, 60 );
		// A left drag of 20 across and 50 down expects rotation rx 10 and ry 4 only.
		Assert.Equal( new float[] { 0, 0, 0, 10, 4, 0 }, Position( Player( viewer ) ) );
		Drag( viewer, MouseButtons.Right, 10, 10, 30, 60 );
		// A right drag of the same delta pans instead: x moves -20, against the mouse, and y moves
		// +50.
		Assert.Equal( new float[] { -20, 50, 0, 10, 4, 0 }, Position( Player( viewer ) ) );
		Raise( viewer, "OnMouseWheel", new MouseEventArgs( MouseButtons.None, 0, 0, 0, 120 ) );
		Assert.Equal( new float[] { -20, 50, 120, 10, 4, 0 }, Position( Player( viewer ) ) );
	}

	[Fact]
	public void NothingHappensBeforeAnEffectIsLoaded()
	{
		TestViewerControl viewer = Host();
		// Buttons, camera calls and drags must be harmless while no effect is loaded.
		for ( int button = 0; button < 5; button++ )
		{
			Click( viewer, button );
		}
		viewer.SetCamera( 1, 2, 3, 4, 5, 6 );
		viewer.SetCamera( new CameraProp() );
		Drag( viewer, MouseButtons.Left, 10, 10, 30, 60 );
		viewer.RedrawAll();
		Assert.Equal( "Particles: 0", Readout( viewer, 5 ) );
		Assert.Equal( "Time: 00:00:00", Readout( viewer, 7 ) );
	}

	[Fact]
	public void HeldArrowPansOnTheNextTick()
	{
		TestViewerControl viewer = Load( "Peony", 1000 );
		Assert.True( viewer.Focus() );
		Key( viewer, Keys.Up, true );
		DateTime end = DateTime.Now.AddMilliseconds( 200 );
		// Pumping messages lets the control's own timer fire while Up is held, without calling
		// Tick.
		while ( DateTime.Now < end )
		{
			Application.DoEvents();
		}
		Key( viewer, Keys.Up, false );
		Assert.True( Player( viewer )->camera.y > 0 );
	}

	[Fact]
	public void ShiftedKeyMovesOncePerPressAndFasterOnQuickPresses()
	{
		TestViewerControl viewer = Load( "Peony", 1000 );
		Assert.True( viewer.Focus() );
		Key( viewer, Keys.ShiftKey, true );
		Key( viewer, Keys.Right, true );
		// Two ticks with Shift and Right held move x only once, by 10, because a shifted key acts
		// once per press.
		Tick( viewer );
		Tick( viewer );
		Assert.Equal( 10, Player( viewer )->camera.x );
		Key( viewer, Keys.Right, false );
		Tick( viewer );
		Key( viewer, Keys.Right, true );
		// A quick second press moves 20, taking x from 10 to 30.
		Tick( viewer );
		Assert.Equal( 30, Player( viewer )->camera.x );
		Key( viewer, Keys.Right, false );
		Key( viewer, Keys.ShiftKey, false );
	}

	[Fact]
	public void ResizeShowsTheViewSizeInTheWindowSizeReadout()
	{
		TestViewerControl viewer = Host();
		form.ClientSize = new Size( 300, 200 );
		// The readout shows the view size, which is the client height 200 less the status bar.
		Assert.Equal( "Window Size: 300x" + ( 200 - viewer.ultraStatusBar1.Height ), Readout( viewer, 6 ) );
	}

	[Fact]
	public void SnapshotButtonSavesTheViewNamedAfterTheEffect()
	{
		TestViewerControl viewer = Load( "SnapshotTest", 1000 );
		// Deleting the old file first makes the load below prove the click wrote one.
		File.Delete( "SnapshotTest.bmp" );
		Click( viewer, 3 );
		Bitmap bitmap = new Bitmap( "SnapshotTest.bmp" );
		Assert.Equal( "Window Size: " + bitmap.Width + "x" + bitmap.Height, Readout( viewer, 6 ) );
		bitmap.Dispose();
	}
}
