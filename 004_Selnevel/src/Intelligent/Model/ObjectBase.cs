namespace Selnevel.Intelligent.Model
{
    /// <summary>
    /// The Object type of each unit defined in the Intelligent Model.
    /// </summary>
    public abstract class ObjectBase
    {
        #region Public Property

        /// <summary>
        /// The destination data.
        /// </summary>
        public static Selnevel.Common.NetWork.ConnectionData.Destination ModelDestination
        {
            // Static, so one value serves every model object of every derived type, and setting it
            // redirects them all at once.
            get;
            set;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Create an instance of Intelligent.Model.ObjectBase class.
        /// </summary>
        protected ObjectBase()
        {
        }

        #endregion
    }
}
