// Hosts the effect preview as the design program does.
// Arguments: effect name, duration in ms, caliber, colour.
using System;
using System.Windows.Forms;
using TestViewer;

static class Program
{
	[STAThread]
	static void Main( string[] args )
	{
		Form form = new Form();
		TestViewerControl viewer = new TestViewerControl();
		// The first argument serves both as window title and as effect name, and fewer than four
		// arguments make the indexing here and below throw.
		form.Text = args[0];
		form.ClientSize = new System.Drawing.Size( 640, 480 );
		viewer.Dock = DockStyle.Fill;
		form.Controls.Add( viewer );
		// Setup waits for Shown, when the form and the docked viewer already have window handles
		// and are on screen.
		form.Shown += delegate
		{
			TextDescriptor texts = new TextDescriptor();
			texts.stopTooltip = "Stop the effect";
			texts.playTooltip = "Play the effect from the beginning";
			texts.pauseTooltip = "Pause or resume the effect";
			texts.snapshotTooltip = "Save a snapshot of the view";
			texts.resetCameraTooltip = "Put the camera back";
			viewer.InitializeText( texts );

			PlayerParams playerParams = new PlayerParams();
			playerParams.effectName = args[0];
			playerParams.duration = Convert.ToInt32( args[1] );
			playerParams.caliber = Convert.ToDouble( args[2] );
			playerParams.colorString = args[3];
			playerParams.renderType = (int)RENDER_TYPE.OPENGL;
			viewer.InitializePlayer( playerParams );
			viewer.Focus();
		};
		Application.Run( form );
	}
}
