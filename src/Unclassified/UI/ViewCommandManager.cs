namespace Unclassified.UI
{
	/// <summary>
	/// Manages the view commands of an <see cref="IViewCommandSource"/>. Only its type is used.
	/// </summary>
	public class ViewCommandManager
	{
	}
}
