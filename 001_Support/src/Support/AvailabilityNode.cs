/*
 * Tracks one availability state in a chain of nodes. The Mark methods and ClearState set IsApplied
 * and pass the chosen UnavailableStyle to the subclass's OnStateChanged, or null for available.
 * IsEffectivelyAvailable combines the subclass's CanBeAvailable with that of every ancestor
 * reached through Parent.
 */
using System.Linq;
using System.Windows;
using CymeNex.DataEntry;

namespace Support
{
    /// <summary>
    /// A little system to take care of multiple unavailable styles from different fields.
    /// </summary>
    public abstract class AvailabilityNode
    {
        private bool _IsApplied;
        private AvailabilityNode _Parent;

        protected abstract bool CanBeAvailable { get; }
        protected abstract void OnStateChanged(UnavailableStyle? style);

        public AvailabilityNode Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        /// <summary>
        /// ClearState and MarkAvailable send the same null style. Only IsApplied tells the two
        /// apart.
        /// </summary>
        public void ClearState()
        {
            _IsApplied = false;
            OnStateChanged(null);
        }

        public bool IsApplied
        {
            get { return _IsApplied; }
        }

        public void MarkAvailable()
        {
            _IsApplied = true;
            OnStateChanged(null);
        }

        public void MarkUnavailableWith(UnavailableStyle style)
        {
            _IsApplied = true;
            OnStateChanged(style);
        }

        public bool IsEffectivelyAvailable
        {
            get
            {
                if (!CanBeAvailable)
                {
                    return false;
                }
                else
                {
                    // The check recurses up the Parent chain, so any unavailable ancestor makes
                    // this node unavailable too.
                    return _Parent == null || _Parent.IsEffectivelyAvailable == true;
                }
            }
        }
    }
}
