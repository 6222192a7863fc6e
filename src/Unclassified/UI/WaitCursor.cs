using System.Windows;

namespace Unclassified.UI
{
    #region ISupportsWaitCursor

    /// <summary>
    /// An interface that must be implemented by a class to support the wait cursor feature.
    /// </summary>
    /// <seealso cref="ViewWaitCursor"/>
    interface ISupportsWaitCursor
    {
        /// <summary>
        /// Set or retrieve whether the mouse cursor shall be wait cursor for the window.
        /// </summary>
        bool IsWaitCursor { get; set; }
    }

    #endregion

    #region ISupportsBackgroundWaitCursor

    /// <summary>
    /// An interface that must be implemented by a class to support the background wait cursor
    /// feature.
    /// </summary>
    interface ISupportsBackgroundWaitCursor
    {
        /// <summary>
        /// Set or retrieve whether the mouse cursor shall be background wait cursor for the
        /// window.
        /// </summary>
        bool IsBackgroundWaitCursor { get; set; }
    }

    #endregion

    #region IViewCommandSource

    /// <summary>
    /// An interface that must be implemented by a class that provides view commands.
    /// </summary>
    public interface IViewCommandSource
    {
        /// <summary>
        /// Gets the view command manager of the instance.
        /// </summary>
        ViewCommandManager ViewCommandManager { get; }
    }

    #endregion
}
