/*
 * Wraps an exception as read-only event data; the private parameterless constructor means callers
 * must supply the exception when creating one.
 */
using System;

namespace DrariRen.DraveVo.SignController.MiddleLayer {
    public class WorkerThreadExceptionEventArgs : EventArgs {
        private Exception       m_Exception;

        private WorkerThreadExceptionEventArgs() {
        }

        public WorkerThreadExceptionEventArgs(Exception exception) {
            m_Exception = exception;
        }

        public Exception Exception {
            get { return m_Exception; }
        }
    }
}
