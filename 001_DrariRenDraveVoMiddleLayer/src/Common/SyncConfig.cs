using System;
using System.Collections.Generic;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Sync group settings for one player, compared with Compare to detect a changed configuration.
    /// </summary>
    public class SyncConfig
    {
        private int m_Port;

        private int m_SendPort;

        private int m_Timeout;

        private int m_MemberId;

        private int m_Threshold;
        private int m_GroupId;

        private List<int> m_Members;

        public SyncConfig(int port, int sendPort, int timeout, int threshold, int groupId, int memberId, List<int> members)
        {
            this.m_Port = port;
            this.m_SendPort = sendPort;
            this.m_Timeout = timeout;
            this.m_GroupId = groupId;
            // The list is stored as given, not copied, so later changes by the caller show through
            // Members.
            this.m_Members = members;
            this.m_MemberId = memberId;
            this.m_Threshold = threshold;
        }


        /// <summary>
        /// Port used to receive sync messages
        /// </summary>
        public int Port
        {
            get { return this.m_Port; }
            set { this.m_Port = value; }
        }
        /// <summary>
        /// Port used to send sync messages to member players
        /// </summary>
        public int SendPort
        {
            get { return this.m_SendPort; }
            set { this.m_SendPort = value; }
        }

        /// <summary>
        /// Threshold used to compare playlists and make decision to switch to next one or not. 
        /// i.e, if there are 3 members for the group and 2 of them have the same playlist and difference between this players playlist id and those two's is equal or less than the threshold then switch it.
        /// </summary>
        public int Threshold
        {
            get { return this.m_Threshold; }
            set { this.m_Threshold = value; }
        }
        /// <summary>
        /// Id number of this member player.
        /// </summary>
        public int MemberId
        {
            get { return this.m_MemberId; }
            set { this.m_MemberId = value; }
        }
        /// <summary>
        /// Number of seconds to wait at maximum until receiving a reply from a particular member player before deciding that the player is no longer available
        /// </summary>
        public int Timeout
        {
            get { return this.m_Timeout; }
            set { this.m_Timeout = value; }
        }
        /// <summary>
        /// Id number of this sync group.
        /// </summary>
        public int GroupId
        {
            get { return this.m_GroupId; }
        }
        /// <summary>
        /// Array of synchronization group member ids.
        /// </summary>
        public List<int> Members
        {
            get { return this.m_Members; }
        }

        /// <summary>
        /// Returns true when the settings differ; a null argument counts as changed.
        /// </summary>
        public bool Compare(SyncConfig config)
        {
            bool hasChanged = false;
            if (config != null)
            {
                if (config.GroupId != this.GroupId)
                {
                    hasChanged = true;
                }
                if (config.MemberId != this.MemberId)
                {
                    hasChanged = true;
                }
                if (config.Port != this.Port)
                {
                    hasChanged = true;
                }
                if (config.Threshold != this.Threshold)
                {
                    hasChanged = true;
                }
                if (config.Timeout != this.Timeout)
                {
                    hasChanged = true;
                }
                if (config.SendPort != this.SendPort)
                {
                    hasChanged = true;
                }
                // Members are compared as sets of equal size; with duplicates, [1,1] and [1,2]
                // compare as unchanged.
                if (config.Members.Count != this.Members.Count)
                {
                    hasChanged = true;
                }
                else
                {
                    // The loop does not stop at the first difference; hasChanged only ever goes
                    // from false to true.
                    foreach (int member in config.Members)
                    {
                        if (!this.Members.Contains(member))
                        {
                            hasChanged = true;
                        }
                    }
                }
            }
            else
            {
                hasChanged = true;
            }
            return hasChanged;
        }
    }
}
