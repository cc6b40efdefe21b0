using System;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// Passed to filter handlers. Accepted starts as true, so a handler only needs to clear it to
    /// reject the item; several handlers share the same instance.
    /// </summary>
    public class FilterEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is accepted.
        /// </summary>
        /// <value><c>true</c> if this instance is accepted; otherwise, <c>false</c>.</value>
        public bool Accepted { get; set; }

        /// <summary>
        /// Gets the item.
        /// </summary>
        public T Item { get { return m_Item; } }
        private T m_Item = default(T);

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEventArgs&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public FilterEventArgs(T item)
        {
            Accepted = true;
            m_Item = item;
        }
    }
}
