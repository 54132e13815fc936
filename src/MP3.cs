/*
 * Plays one media file through MCI text commands: Open registers the file under a fixed alias, and
 * Play and Close then address that alias, so Open must come first and every instance shares the
 * one device name.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RaldeZo
{
    /// <summary>
    /// Plays a sound file through Windows' MCI (winmm.dll).
    /// </summary>
    public class MP3
    {
        [DllImport("winmm.dll")]
        private static extern int mciSendString(string command, StringBuilder returnValue, int returnLength, IntPtr winHandle);

        private const string Alias = "MediaFile";

        public void Open(string path)
        {
            // The quotes keep a path with spaces as one argument; mpegvideo is the MCI device type
            // that handles MP3.
            mciSendString("open \"" + path + "\" type mpegvideo alias " + Alias, null, 0, IntPtr.Zero);
        }

        public void Play(bool loop)
        {
            mciSendString("play " + Alias + (loop ? " repeat" : ""), null, 0, IntPtr.Zero);
        }

        public void Close()
        {
            mciSendString("close " + Alias, null, 0, IntPtr.Zero);
        }
    }
}
