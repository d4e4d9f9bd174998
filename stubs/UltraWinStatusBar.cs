// Replacement for Infragistics.Win.UltraWinStatusBar, a commercial control suite that can't be had:
// a small working status bar on WinForms' own StatusBar, showing its panels and raising ButtonClick.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
	public delegate void PanelEventHandler( object sender, PanelEventArgs e );

	public class PanelEventArgs : System.EventArgs
	{
		public PanelEventArgs( UltraStatusPanel panel )
		{
			Panel = panel;
		}
		public UltraStatusPanel Panel { get; private set; }
	}

	public class UltraStatusPanel : StatusBarPanel
	{
		public string Key { get; set; }
	}

	public class UltraStatusBar : StatusBar
	{
		public event PanelEventHandler ButtonClick;

		public UltraStatusBar()
		{
			ShowPanels = true;
			BackColor = SystemColors.Control;
		}

		protected override void OnPanelClick( StatusBarPanelClickEventArgs e )
		{
			base.OnPanelClick( e );
			if ( ButtonClick != null )
			{
				ButtonClick( this, new PanelEventArgs( (UltraStatusPanel)e.StatusBarPanel ) );
			}
		}
	}
}
