namespace galneTra.CustomControls
{
	/// <summary>
	/// The user screen's default progress bar (no custom GUI configuration): a cuteProgressBar of the Vista type, in colours.
	/// </summary>
	public class cuteProgressBarVista : cuteProgressBar
	{
		public cuteProgressBarVista()
		{
			Type = BarType.Vista;
		}
	}
}
