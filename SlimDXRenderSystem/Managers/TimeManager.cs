/*
 * Counts frames and turns them into a frames-per-second figure at most every UPDATE_INTERVAL
 * milliseconds, timed by a Stopwatch. Initialize must run first, because Update and Dispose use
 * the stopwatch it creates.
 */
using System.Diagnostics;

using SlimDXRenderSystem.Core;

namespace SlimDXRenderSystem.Managers
{
    /// <summary>
    /// Time manager
    /// </summary>
    public class TimeManager : Singleton<TimeManager>
    {
        /// <summary>
        /// Interval for update FPS
        /// </summary>
        public static int UPDATE_INTERVAL = 500;

        /// <summary>
        /// Created and started only in Initialize.
        /// </summary>
        Stopwatch sw;
        float fps;
        long lastUpdate;
        long frames;



        /// <summary>
        /// Frame per second
        /// </summary>
       public float FPS
        {
            get { return fps; }
        }



        /// <summary>
        /// Initialize TimeManager
        /// </summary>
        public void Initialize()
        {
            sw = new Stopwatch();
            sw.Start();

            lastUpdate = 0;
            fps = 0.0f;
        }



        /// <summary>
        /// Close TimeManager
        /// </summary>
        public void Dispose()
        {
            sw.Stop();
            sw.Reset();
        }




        /// <summary>
        /// Update FPS counter
        /// </summary>
        public void Update()
        {
            //Count frames
            frames++;

            //Update every interval
            long ts = sw.ElapsedMilliseconds;
            // Strictly greater, so a recompute needs more than 500 ms since the last one.
            if ((ts - lastUpdate) > UPDATE_INTERVAL)
            {
                // The average over the window: 30 frames in 501 ms gives 30 / 501 × 1000 ≈ 59.9.
                fps = ((float) frames / (ts - lastUpdate) * 1000.0f);
                lastUpdate = ts;
                // Resetting the count starts a fresh window, so FPS reflects only frames since
                // lastUpdate.
                frames = 0;
            }
        }
    }
}
