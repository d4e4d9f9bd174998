// Stand-in for MiveBex_Framework.Hardware, the maker's keyboard device, which can't be had: the keys
// that the viewer polls, as the window system reports them to an Application message filter.
using System;
using System.Windows.Forms;

namespace MiveBex_Framework.Hardware
{
	public enum LOCK_KEYS
	{
		LSHIFT_KEY,
		UP_ARROW_KEY,
		DOWN_ARROW_KEY,
		LEFT_ARROW_KEY,
		RIGHT_ARROW_KEY,
		PAGE_UP_KEY,
		PAGE_DOWN_KEY,
		NUMPAD_8_KEY,
		NUMPAD_2_KEY,
		NUMPAD_4_KEY,
		NUMPAD_6_KEY
	}

	public unsafe struct Keyboard
	{
		// The keys held as last reported, and as last polled.
		public fixed bool reported[11];
		public fixed bool polled[11];
	}

	internal unsafe class KeyboardFilter : IMessageFilter
	{
		const int WM_KEYDOWN = 0x100;
		const int WM_KEYUP = 0x101;
		static readonly Keys[] keys = { Keys.ShiftKey, Keys.Up, Keys.Down, Keys.Left, Keys.Right,
			Keys.PageUp, Keys.PageDown, Keys.NumPad8, Keys.NumPad2, Keys.NumPad4, Keys.NumPad6 };
		readonly Keyboard* keyboard;

		internal KeyboardFilter( Keyboard* keyboard )
		{
			this.keyboard = keyboard;
		}

		public bool PreFilterMessage( ref Message m )
		{
			if ( m.Msg == WM_KEYDOWN || m.Msg == WM_KEYUP )
			{
				int index = Array.IndexOf( keys, (Keys)m.WParam.ToInt32() );
				if ( index >= 0 )
				{
					keyboard->reported[index] = m.Msg == WM_KEYDOWN;
				}
			}
			return false;
		}
	}
}
