#region Using Directives
using System;
#endregion Using Directives
namespace Dortatro.Platforms
{
    /// <summary>
    /// Event payload carrying one INI entry string, fixed at construction and exposed read-only.
    /// </summary>
    public class IniEntryArgs : EventArgs
    {
        private string _EntryString;

        #region Constructor
        public IniEntryArgs(string entryString)
        {
            _EntryString = entryString;
        }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// EntryString associated with the event
        /// </summary>
        public string EntryString
        {
            get { return _EntryString; }
        }
        #endregion Public Properties
    }
}
