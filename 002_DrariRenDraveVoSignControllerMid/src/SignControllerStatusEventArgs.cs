/*
 * Immutable event data pairing a status message with its category; the private parameterless
 * constructor blocks creating an instance without a message.
 */
using System;

namespace DrariRen.DraveVo.SignController.MiddleLayer {
    public class SignControllerStatusEventArgs : EventArgs {
        private string       m_Message;
        private SignControllerStatusEventType m_Type;

        //Hide the base public constructure, not allowed to use it
        private SignControllerStatusEventArgs() {
        }

        /// <summary>
        /// Chains to the two-argument constructor with the category set to Message, so both fields
        /// are assigned in one place.
        /// </summary>
        public SignControllerStatusEventArgs(string message) : this(message, SignControllerStatusEventType.Message) {
        }

        public SignControllerStatusEventArgs(string message, SignControllerStatusEventType type) {
            m_Message = message;
            m_Type    = type;
        }

        public string Message {
            get { return m_Message; }
        }

        public SignControllerStatusEventType Type {
            get { return m_Type; }
        }
    }
}
