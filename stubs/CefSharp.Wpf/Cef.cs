// Stand-in for CefSharp: Cef, which starts the Chromium engine, and the arguments of a frame load.
// No engine is started here; the stand-in browser control only holds its address and zoom.
using System;

namespace CefSharp
{
    public static class Cef
    {
        /// <summary>
        /// Returns true: the stand-in has no engine to start.
        /// </summary>
        public static bool Initialize()
        {
            return true;
        }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
    }
}
