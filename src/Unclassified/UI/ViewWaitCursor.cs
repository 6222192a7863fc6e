namespace Unclassified.UI
{
	#region ViewWaitCursor

	/// <summary>
	/// Displays a wait cursor as long as this disposable object exists.<br/>
	/// Example usage:<br/>
	/// <c>using (new ViewWaitCursor(this)) {}</c>
	/// </summary>
	class ViewWaitCursor : System.IDisposable
	{
		/// <summary>
		/// The view that is provided in the constructor and on which the wait cursor
		/// state will be reset on <see cref="Dispose"/>.
		/// </summary>
		private ISupportsWaitCursor view;

		/// <summary>
		/// Switches the wait cursor to wait state until this object is disposed.
		/// </summary>
		/// <param name="view">The view whose wait cursor should be managed.</param>
		public ViewWaitCursor(ISupportsWaitCursor view)
		{
			// The flag is set on construction, and Dispose clears it unconditionally. With nested
			// instances on the same view, the first Dispose already turns the cursor back.
			this.view = view;
			view.IsWaitCursor = true;
		}

		public void Dispose()
		{
			view.IsWaitCursor = false;
		}
	}

	#endregion

	#region ViewBackgroundWaitCursor

	/// <summary>
	/// Displays a background wait cursor as long as this disposable object exists.<br/>
	/// Example usage:<br/>
	/// <c>using (new ViewBackgroundWaitCursor(this)) {}</c>
	/// </summary>
	class ViewBackgroundWaitCursor : System.IDisposable
	{
		/// <summary>
		/// The view that is provided in the constructor and on which the wait cursor
		/// state will be reset on <see cref="Dispose"/>.
		/// </summary>
		private ISupportsBackgroundWaitCursor view;

		/// <summary>
		/// Switches the wait cursor to wait state until this object is disposed.
		/// </summary>
		/// <param name="view">The view whose wait cursor should be managed.</param>
		public ViewBackgroundWaitCursor(ISupportsBackgroundWaitCursor view)
		{
			// Same rule as ViewWaitCursor, applied to the background flag: the first Dispose
			// clears it, even if another instance on the same view is still alive.
			this.view = view;
			view.IsBackgroundWaitCursor = true;
		}

		public void Dispose()
		{
			view.IsBackgroundWaitCursor = false;
		}
	}

	#endregion
}
