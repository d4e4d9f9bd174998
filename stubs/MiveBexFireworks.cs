// Stand-in for MiveBex_Fireworks, the maker's native particle engine and renderer, which can't be had:
// it draws nothing, but keeps the show's time, play state, particle counts and camera for real.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiveBex_Fireworks.ParticleEngine;
using MiveBex_Framework.Hardware;

namespace MiveBex_Fireworks.ParticleEngine
{
	public struct ParticleManager
	{
		public int simpleCount;
		public int complexCount;
	}

	public static unsafe class Wrapper
	{
		// The number of simple particles alive.
		public static int GetSimpleCount( ParticleManager* man )
		{
			return man->simpleCount;
		}

		// The number of complex particles alive.
		public static int GetComplexCount( ParticleManager* man )
		{
			return man->complexCount;
		}
	}
}

namespace MiveBex_Fireworks.PlayerEngine
{
	public struct Camera
	{
		public float x, y, z, rx, ry, rz;
	}

	public unsafe struct ShowPlayer
	{
		public ParticleManager* particleManager;
		public int timeMS;
		public int playState;	// 1 paused, 2 stopped, 3 playing
		public bool resolutionChanged;
		public int duration;
		public double caliber;
		public int lastTick;
		public Camera camera;
		public Camera placedCamera;
	}

	public static unsafe class Wrapper
	{
		// Create a player for the window, stopped at time 0.
		public static ShowPlayer* CreatePlayer( IntPtr window, int renderType, string particleLibraryFilename )
		{
			ShowPlayer* p = (ShowPlayer*)Marshal.AllocHGlobal( sizeof( ShowPlayer ) );
			*p = new ShowPlayer();
			p->particleManager = (ParticleManager*)Marshal.AllocHGlobal( sizeof( ParticleManager ) );
			*p->particleManager = new ParticleManager();
			p->playState = 2;
			return p;
		}

		// Load the effect; the stand-in keeps its duration and caliber.
		public static void LoadEffect( ShowPlayer* p, string effectName, int duration, double caliber,
			string colorString, bool randomRotation )
		{
			p->duration = duration;
			p->caliber = caliber;
		}

		// Set the time and play from it.
		public static void SetTime( ShowPlayer* p, int timeMS )
		{
			p->timeMS = timeMS;
			ResumePlay( p );
		}

		// Stop playing.
		public static void StopPlay( ShowPlayer* p )
		{
			p->playState = 2;
		}

		// Pause at the current time.
		public static void PausePlay( ShowPlayer* p )
		{
			p->playState = 1;
		}

		// Play on from the current time.
		public static void ResumePlay( ShowPlayer* p )
		{
			p->playState = 3;
			p->lastTick = Environment.TickCount;
		}

		// Set the viewport; the stand-in draws nothing.
		public static void SetViewport( ShowPlayer* p, int viewport )
		{
		}

		// Advance the time while playing and set the particle counts for it.
		public static void Render( ShowPlayer* p )
		{
			if ( p->playState == 3 )
			{
				int now = Environment.TickCount;
				p->timeMS += now - p->lastTick;
				p->lastTick = now;
			}
			bool alive = p->playState != 2 && p->timeMS >= 0 && p->timeMS < p->duration;
			p->particleManager->simpleCount = alive ? 1 + (int)( p->caliber * 100 * ( p->duration - p->timeMS ) / p->duration ) : 0;
			p->particleManager->complexCount = p->particleManager->simpleCount / 10;
		}

		// Place the camera.
		public static void SetCamera( ShowPlayer* p, float x, float y, float z, float rx, float ry, float rz )
		{
			p->placedCamera.x = x;
			p->placedCamera.y = y;
			p->placedCamera.z = z;
			p->placedCamera.rx = rx;
			p->placedCamera.ry = ry;
			p->placedCamera.rz = rz;
			p->camera = p->placedCamera;
		}

		// Put the camera back where it was placed.
		public static void ResetCamera( ShowPlayer* p )
		{
			p->camera = p->placedCamera;
		}

		// Move the camera by the given distances.
		public static void CameraMoveRelative( ShowPlayer* p, float x, float y, float z )
		{
			p->camera.x += x;
			p->camera.y += y;
			p->camera.z += z;
		}

		// Rotate the camera by the given angles.
		public static void CameraRotateRelative( ShowPlayer* p, float rx, float ry, float rz )
		{
			p->camera.rx += rx;
			p->camera.ry += ry;
			p->camera.rz += rz;
		}

		// Create a keyboard that follows the keys the window system reports.
		public static Keyboard* CreateKeyboard()
		{
			Keyboard* keyboard = (Keyboard*)Marshal.AllocHGlobal( sizeof( Keyboard ) );
			*keyboard = new Keyboard();
			Application.AddMessageFilter( new KeyboardFilter( keyboard ) );
			return keyboard;
		}

		// Take the current state of the keys.
		public static void PollKeyboard( Keyboard* keyboard )
		{
			for ( int i = 0; i < 11; i++ )
			{
				keyboard->polled[i] = keyboard->reported[i];
			}
		}

		// Whether the key was held when the keyboard was last polled.
		public static bool IsKeyPressed( Keyboard* keyboard, LOCK_KEYS key )
		{
			return keyboard->polled[(int)key];
		}
	}
}
