/*
 * Plays a wave stream on its own lowest-priority thread, so the caller never waits. That thread
 * disposes the player and the stream when playback ends, so the caller must not reuse the stream.
 */
using System.Threading;
using System.IO;
using System.Media;

namespace RenviRen.UI.Sounds
{
	public class SoundOut
	{
		public static void PlayOnce(Stream stream)
		{
			ParameterizedThreadStart st = new ParameterizedThreadStart(DoSound);
			Thread t = new Thread(st);
			t.Priority = ThreadPriority.Lowest;
			t.Start(stream);
		}

        private static void DoSound(object data)
        {
            if(data is Stream)
            {
                SoundPlayer player = new SoundPlayer(data as Stream);
                player.PlaySync();
                player.Dispose();
                (data as Stream).Dispose();
            }
        }
	}
}
