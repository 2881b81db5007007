namespace Contest3Hour4
{
    /// <summary>
    /// Maps elapsed time onto a looping frame index. With 4 frames at 100 ms, the cycle is 400 ms,
    /// so 950 ms elapsed gives 150, which is frame 1.
    /// </summary>
    class AnimationTimer
    {
        private int frames; // number of frames
        private int frameDelay; // delay at each frame in milliseconds
        private TickTimer timer;

        public AnimationTimer(int frames, int frameDelay)
        {
            // save variables
            this.frames = frames;
            this.frameDelay = frameDelay;

            // create timer
            timer = new TickTimer();
        }

        // reset timer back to 0
        public void Reset()
        {
            timer.Mark();
        }

        // calculate the frame based on the timer
        public int Frame
        {
            get
            {
                // calculate animation time (total time for entire set of frames)
                int animTime = (int)(timer.Elapsed % (frames * frameDelay));

                // Always in 0..frames-1, because animTime is below frames * frameDelay. A frames
                // or frameDelay of zero makes the modulo throw.
                return (animTime / frameDelay);        // integer division
            }
        }

    }
}
