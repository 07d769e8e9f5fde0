/*
 * Runs background checks for an activation record and exposes its status flags. RunLoop waits a
 * randomized interval, calls TryActivate2, and raises a change event only when the outcome flips
 * between success and failure. WaitLoop polls until Expiration has passed, then releases its
 * worker, calls Refresh2 and raises Elapsed. The IsEnabled, Expiration and IsLimited getters call
 * TryActivate2 before reading Features or lastCheck, and the setters require Initialized. Every
 * number and bit mask comes from BlobReader at a fixed offset, and every message comes from
 * StringResources.
 */
using System;

namespace App
{
    internal sealed partial class ActivationRecord
    {
        private void RunLoop()
        {
            ErrorEventArgs args = new ErrorEventArgs();
            // The interval is AttemptCount times two blob values. Spread is that interval divided
            // by a third blob value, and each wait adds a random amount from -spread up to a blob
            // bound.
            int interval = AttemptCount * BlobReader.ReadInt32(13116);
            interval *= BlobReader.ReadInt32(13120);
            DateTime now = DateTime.Now;
            // The generator is seeded with the current millisecond, so two loops started in the
            // same millisecond draw the same delays.
            Random random = new Random(now.Millisecond);
            int spread = interval / BlobReader.ReadInt32(13124);
            // Both timestamps start at the current time. Each failure resets StartedAt and each
            // success resets CompletedAt, so together they mark the last transition of each kind.
            args.StartedAt = DateTime.Now;
            args.CompletedAt = DateTime.Now;
            // The first event fires only once an outcome differs from this starting value.
            SwitchState lastState = (SwitchState)BlobReader.ReadInt32(13128);
            while (true)
            {
                try
                {
                    int delay = interval + random.Next(-spread, BlobReader.ReadInt32(13132));
                    // A signal on stopEvent ends the loop. A timeout falls through to the check.
                    if (stopEvent.WaitOne(delay, BlobReader.ReadInt32(13136) != 0))
                    {
                        break;
                    }
                    // A false result is turned into an exception, so a failed check and a throwing
                    // call both reach the same catch.
                    if (!TryActivate2())
                    {
                        throw new Exception(StringResources.ReadString(20131));
                    }
                    args.Error = null;
                    args.Origin = (SwitchState)BlobReader.ReadInt32(13140);
                    args.CompletedAt = DateTime.Now;
                }
                catch (Exception ex)
                {
                    args.Error = ex;
                    args.Origin = (SwitchState)BlobReader.ReadInt32(13144);
                    args.StartedAt = DateTime.Now;
                }
                // Exceptions from subscribers are swallowed so that a failing handler cannot end
                // the loop.
                try
                {
                    if (lastState != args.Origin)
                    {
                        lastState = args.Origin;
                        OnStateChanged(args);
                    }
                }
                catch
                {
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                TryActivate2();
                // The masked Features value is compared with one blob value, and the 1 or 0 result
                // is compared with another. That second value decides whether a match reads as
                // true or false.
                return ((((int)Features & BlobReader.ReadInt32(13148)) == BlobReader.ReadInt32(13152)) ? 1 : 0) == BlobReader.ReadInt32(13156);
            }
            set
            {
                if (!Initialized)
                {
                    throw new InvalidOperationException(StringResources.ReadString(17928));
                }
                if (value)
                {
                    Features = (StatusCode)((int)Features | BlobReader.ReadInt32(13160));
                }
                else
                {
                    Features = (StatusCode)((int)Features & BlobReader.ReadInt32(13164));
                }
            }
        }

        /// <summary>
        /// Does nothing once cancelEvent is null, so repeated calls leave both fields null.
        /// Otherwise it resets and disposes the event, can abort the thread, and clears both
        /// references.
        /// </summary>
        private void ReleaseWorker(bool abortThread)
        {
            if (cancelEvent != null)
            {
                cancelEvent.Reset();
                if (abortThread)
                {
                    monitorThread.Abort();
                }
                cancelEvent.Dispose();
                cancelEvent = null;
                monitorThread = null;
            }
        }

        internal void RaiseElapsed()
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot cause a null call.
            EventHandler eventHandler = Elapsed;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each pass waits the shorter of a blob-derived delay and the time left until lastCheck.
        /// For example, if the delay is 60000 and 5000 ms remain, it waits 5000. Exceptions are
        /// swallowed and the pass repeats.
        /// </summary>
        private void WaitLoop()
        {
            int delay = default(int);
            TimeSpan remaining = default(TimeSpan);
            while (true)
            {
                try
                {
                    delay = BlobReader.ReadInt32(13168);
                    delay *= BlobReader.ReadInt32(13172);
                    if (IsDue())
                    {
                        // The worker is released before Refresh2 and RaiseElapsed run. The blob
                        // flag decides whether its thread is aborted.
                        ReleaseWorker(BlobReader.ReadInt32(13176) != 0);
                        Refresh2();
                        RaiseElapsed();
                        break;
                    }
                    remaining = lastCheck.Subtract(DateTime.Now);
                    if (remaining.TotalMilliseconds < (double)delay)
                    {
                        delay = (int)remaining.TotalMilliseconds;
                    }
                    if (cancelEvent.WaitOne(delay, BlobReader.ReadInt32(13180) != 0))
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public DateTime Expiration
        {
            get
            {
                TryActivate2();
                return lastCheck;
            }
            set
            {
                if (!Initialized)
                {
                    throw new InvalidOperationException(StringResources.ReadString(17928));
                }
                // DateTime.MaxValue means no expiry and clears the flag through one mask. Any
                // other date sets it through another.
                lastCheck = value;
                if (lastCheck != DateTime.MaxValue)
                {
                    Features = (StatusCode)((int)Features | BlobReader.ReadInt32(13184));
                    return;
                }
                Features = (StatusCode)((int)Features & BlobReader.ReadInt32(13188));
            }
        }

        public bool IsLimited
        {
            get
            {
                TryActivate2();
                return ((((int)Features & BlobReader.ReadInt32(13192)) == BlobReader.ReadInt32(13196)) ? 1 : 0) == BlobReader.ReadInt32(13200);
            }
        }

        internal bool IsDue()
        {
            // Goes through the Expiration getter, so each call also runs TryActivate2. The
            // comparison uses local time.
            return Expiration <= DateTime.Now;
        }

        /// <summary>
        /// Raised by RunLoop when the outcome of the activation check changes.
        /// </summary>
        private void OnStateChanged(ErrorEventArgs args)
        {
            EventHandler eventHandler = changedHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }
    }
}
