using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel.Scanning
{
    /// <summary>
    /// A named and coded point location.
    /// </summary>
    public class PointLocation
    {
        #region Protected Fields

        /// <summary>
        /// Name and code stay null until set; Invalidate resets them to empty strings rather than
        /// null.
        /// </summary>
        protected string m_sPtName;
        protected string m_sPtCode;
        /// <summary>
        /// Starts as the invalid location, so a default-constructed instance reads as not yet
        /// located.
        /// </summary>
        protected NLLocation m_location = NLLocation.GetInvalidLoc();
        #endregion Protected Fields

        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLocation()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLocation(PointLocation ptLoc)
        {
            // Copies the fields of another instance; this throws NullReferenceException if the
            // source is null.
            this.m_location = ptLoc.m_location;
            this.m_sPtName = ptLoc.m_sPtName;
            this.m_sPtCode = ptLoc.m_sPtCode;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLocation(NLLocation loc, string sName, string sCode)
        {
            this.m_location = loc;
            this.m_sPtName = sName;
            this.m_sPtCode = sCode;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Invalidates this instance.
        /// </summary>
        public void Invalidate()
        {
            // Restores the same invalid location that a new instance starts with.
            this.m_location = NLLocation.GetInvalidLoc();
            this.m_sPtName = String.Empty;
            this.m_sPtCode = String.Empty;
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        /// <param name="sName">Name of the s.</param>
        public void SetName(string sName)
        {
            m_sPtName = sName;
        }

        /// <summary>
        /// Sets the code.
        /// </summary>
        /// <param name="sCode">The s code.</param>
        public void SetCode(string sCode)
        {
            m_sPtCode = sCode;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return m_sPtName;
        }

        /// <summary>
        /// Gets the code.
        /// </summary>
        /// <returns></returns>
        public string GetCode()
        {
            return m_sPtCode;
        }

        /// <summary>
        /// Gets the location.
        /// </summary>
        /// <returns></returns>
        public NLLocation GetLocation()
        {
            return m_location;
        }

        #endregion Public Methods
    }
}
