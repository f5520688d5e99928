/*
 * Simulates a conversion run without doing any real work. DoProcess raises Start, then three
 * ProgressCategory steps with 5, 10 and 20 ProgressDetail ticks of 500 ms each, about 17.5 seconds
 * in all, and ends with Complete. AbortProcess only sets a flag; the next tick check turns it into
 * a private exception that DoProcess catches and reports as Abort instead of Complete.
 */
using System;
using System.Threading;
using MOSSConverter.ConverterSchemas;

namespace MOSSConverter.MOSSConverterForms
{
    class VirtualConverter : IConvertProcess
    {
        private class ProcessAbortException : Exception
        {
            public ProcessAbortException() { }
        }

        private bool fAbort = false;

        #region IConvertProcess メンバ

        public event ConvertProcessEventHandler.Start Start;
        public event ConvertProcessEventHandler.Abort Abort;
        public event ConvertProcessEventHandler.Complete Complete;
        public event ConvertProcessEventHandler.ProgressCategory ProgressCategory;
        public event ConvertProcessEventHandler.ProgressDetail ProgressDetail;

        public void DoProcess(LogWriter logger)
        {
            try
            {
                // Clearing the flag here lets a new run start after an earlier abort.
                fAbort = false;
                Start(this);
                ProgressCategory(this, 1, 3, "Step1の移行を行っています");
                for (int i = 1; i <= 5; i++)
                {
                    // The flag is checked before each sleep, so an abort takes effect at the next
                    // tick, up to about 500 ms later.
                    ThrowIfAborted();
                    Thread.Sleep(500);
                    ProgressDetail(this, i, 5, "");
                }
                ProgressCategory(this, 2, 3, "Step2の移行を行っています");
                for (int i = 1; i <= 10; i++)
                {
                    ThrowIfAborted();
                    Thread.Sleep(500);
                    ProgressDetail(this, i, 10, "");
                }
                ProgressCategory(this, 3, 3, "Step3の移行を行っています");
                for (int i = 1; i <= 20; i++)
                {
                    ThrowIfAborted();
                    Thread.Sleep(500);
                    ProgressDetail(this, i, 20, "");
                }
                Complete(this);
            }
            catch(ProcessAbortException)
            {
                Abort(this);
            }
        }

        public virtual void AbortProcess()
        {
            fAbort = true;
        }

        #endregion

        /// <summary>
        /// The exception leaves whichever step loop is running and goes straight to the catch in
        /// DoProcess.
        /// </summary>
        private void ThrowIfAborted()
        {
            if (fAbort == true)
            {
                throw new ProcessAbortException();
            }
        }
    }
}
