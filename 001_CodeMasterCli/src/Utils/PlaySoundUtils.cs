using System;
using System.Runtime.InteropServices;

namespace CodeMasterCli.Utils
{
    /// <summary>
    /// 提示音播放
    /// </summary>
    public class PlaySoundUtils
    {
        /// <summary>
        /// Plays asynchronously (0x0001) and stays silent instead of playing the system default
        /// sound when the file is missing (0x0002).
        /// </summary>
        private const uint SND_ASYNC = 0x0001;
        private const uint SND_NODEFAULT = 0x0002;

        [DllImport("winmm.dll", CharSet = CharSet.Auto)]
        private static extern bool sndPlaySound(string lpszSound, uint fuSound);

        /// <summary>
        /// 播放wav文件. The call returns at once; a new sound stops the one still playing.
        /// </summary>
        public static void sndPlay(string file)
        {
            if (!sndPlaySound(file, SND_ASYNC | SND_NODEFAULT))
            {
                SingleInstance<Logger>.GetInstance().log.WarnFormat("[file={0}] play sound failed.", file);
            }
        }
    }
}
