namespace TwinCAT.SupportInfoReport.Definition
{
    /// <summary>
    /// Describes a RemoteSystem item with the parameters: RemoteName, AmsNetId, IsReachable
    /// </summary>
    public class RemoteSystemItem
    {
        private string _name;
        private string _id;
        private bool _isReachable;

        /// <summary>
        /// Initialize the 'RemoteSystemItem' class with all its parameters needed.
        /// </summary>
        internal RemoteSystemItem(string name, string amsNetId, bool isReachable)
        {
            this.RouteName = name;
            this.ID = amsNetId;
            this.IsReachable = isReachable;
        }

        /// <summary>
        /// Access to the name of the 'RemoteName'.
        /// </summary>
        public string RouteName
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        /// <summary>
        /// Access to the id of the 'AmsNetId'.
        /// </summary>
        public string ID
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

        /// <summary>
        /// Access to the reachability of 'IsReachable'.
        /// </summary>
        public bool IsReachable
        {
            get
            {
                return this._isReachable;
            }

            set
            {
                this._isReachable = value;
            }
        }


        /// <summary>
        /// Return the concat of the RemoteName and the AmsNetId.
        /// </summary>
        public override string ToString()
        {
            // For example, RouteName "PLC1" and ID "1.2.3.4.1.1" give "PLC1 - 1.2.3.4.1.1". A null
            // RouteName becomes an empty string in the result, but a null ID throws because
            // ToString is called on it.
            return this.RouteName + " - " + this.ID.ToString();
        }
    }
}
