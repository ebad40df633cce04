namespace MyClasses
{
    /// <summary>
    /// Countdown driven by the caller's Update(deltaTime). IsJustDone is true once, on the first
    /// check after the time has run out.
    /// </summary>
    public class MyTimer
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private float mTimeLeft;
        private bool mIsRunning;
        private bool mIsJustDone;

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public void SetTime(float seconds)
        {
            mTimeLeft = seconds;
            mIsRunning = true;
            mIsJustDone = false;
        }
        public void Update(float deltaTime)
        {
            if (mIsRunning)
            {
                mTimeLeft -= deltaTime;
                if (mTimeLeft <= 0)
                {
                    mIsRunning = false;
                    mIsJustDone = true;
                }
            }
        }
        public bool IsJustDone()
        {
            // Reported once: the flag is cleared by this read.
            bool isJustDone = mIsJustDone;
            mIsJustDone = false;
            return isJustDone;
        }
    }
}
