/*
 * Feeds KNX device commands to the bus from a background thread. Add enqueues a command with its
 * device id under a lock on the instance; the worker dequeues under the same lock, sends through
 * the transcoder singleton, then sleeps for the period in milliseconds. The one-argument
 * constructor sends one command per period. The two-argument one waits the screen-saver timer once
 * it sees a batch, then sends the commands counted before that wait. Every constructor starts its
 * thread at once; Dispose clears the running flag and nulls the queue, and both loops check for
 * that.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Timer = System.Threading.Timer;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// This queue allows to spread the pressures on the KNX bus if we need to pass lots of commands.
    /// This can also be use to wait for instance before sending a command
    /// </summary>
    public class QueueManager : IDisposable
    {
        private Queue<QueueAction> _queue;

        private Thread _thread;

        /// <summary>
        /// Default rate: one queued command every 100 ms.
        /// </summary>
        public QueueManager() : this(100) { }

        /// <summary>
        /// The worker loop reads this without a lock; clearing it ends the loop after the current
        /// pass and its sleep.
        /// </summary>
        private bool _isRunning = true;

        public QueueManager(int period)
        {
            _queue = new Queue<QueueAction>();
            _thread = new Thread(() =>
            {
                int initialCount = 0;

                while (_isRunning)
                {
                    //Take the Queue
                    lock (this)
                    {
                        // The queue is null after Dispose; treating that as empty lets the loop go
                        // on to the running check instead of failing.
                        initialCount = _queue == null ? 0 : _queue.Count;
                    }
                    if (initialCount > 0)
                    {
                        //Get the command & send it on the bus
                        QueueAction action;
                        lock (this)
                        {
                            // Dispose may have run between the count and this lock, so the null
                            // check is repeated; break leaves the while loop.
                            if (_queue == null) break;
                            action = _queue.Dequeue();
                        }
                        KeyTouchApplication.Log(string.Format("Send Action {0} : {1} {2}", action.DeviceId, action.Command.DpName,
                                                           action.Command.Value));
                        KnxLinking.TranscoderKNX.theUniqueInstance.AR_GraphDeviceCmd(action.DeviceId, action.Command.DpName,
                                                                                action.Command.Value);
                    }
                    // The sleep runs on every pass, so with a period of 100 at most ten commands
                    // per second reach the bus.
                    Thread.Sleep(period);
                }
            });
            _thread.Name = "QueueManager";
            Start();
        }


        public QueueManager(int period, bool trivial)
        {
            _queue = new Queue<QueueAction>();
            _thread = new Thread(() =>
            {
                int initialCount = 0;

                while (_isRunning)
                {
                    //Take the Queue
                    lock (this)
                    {
                        initialCount = _queue == null ? 0 : _queue.Count;
                    }
                    if (initialCount > 0)
                    {
                        // Waits ScreenSaverOutTimer seconds before sending; for example, a setting
                        // of 5 delays the batch by 5000 ms.
                        Thread.Sleep(KeyTouchApplication.UserSettings.ScreenSaverOutTimer * 1000);

                        // Sends only the commands counted before the wait; anything added during
                        // it goes in the next pass. Here break leaves only the for loop, and the
                        // outer while then checks the running flag.
                        for (; initialCount > 0; initialCount--)
                        {
                            //Get the command & send it on the bus
                            QueueAction action;
                            lock (this)
                            {
                                if (_queue == null) break;
                                action = _queue.Dequeue();
                            }
                            KeyTouchApplication.Log(string.Format("Send Action {0} : {1} {2}", action.DeviceId, action.Command.DpName,
                                                                  action.Command.Value));
                            KnxLinking.TranscoderKNX.theUniqueInstance.AR_GraphDeviceCmd(action.DeviceId, action.Command.DpName,
                                                                                    action.Command.Value);
                        }
                    }
                    Thread.Sleep(period);
                }
            });
            _thread.Name = "QueueManagerTrivial";
            Start();
        }

        private void Start()
        {
            _isRunning = true;
            _thread.Start();
        }

        private void Stop()
        {
            _isRunning = false;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            lock (this)
            {
                if (_queue.Count > 0)
                {
                    var action = _queue.Dequeue();
                    KnxLinking.TranscoderKNX.theUniqueInstance.AR_GraphDeviceCmd(action.DeviceId, action.Command.DpName,
                                                                            action.Command.Value);
                    KeyTouchApplication.Log(string.Format("Send Action {0} : {1} {2}", action.DeviceId, action.Command.DpName,
                                                          action.Command.Value));
                }
            }
        }


        /// <summary>
        /// Callers on any thread may add; this lock matches the worker's, so enqueue and dequeue do
        /// not interleave.
        /// </summary>
        public void Add(CommandDescriptor command, int deviceId)
        {
            var action = new QueueAction(command, deviceId);
            lock (this)
            {
                _queue.Enqueue(action);
            }
        }
        #region IDisposable

        public void Dispose()
        {
            // The thread is not joined; it stops on its own after finishing its current step and
            // sleep.
            Stop();
            _thread = null;
            lock (this)
            {
                if (_queue != null)
                {
                    _queue.Clear();
                    _queue = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Pairs a command with the device id it is sent to.
        /// </summary>
        private class QueueAction
        {
            public CommandDescriptor Command { get; set; }
            public int DeviceId { get; set; }

            public QueueAction(CommandDescriptor command, int deviceId)
            {
                Command = command;
                DeviceId = deviceId;
            }
        }
    }
}
