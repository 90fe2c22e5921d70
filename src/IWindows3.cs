/// <summary>
/// Platform probe for pen input; Windows3Empty answers for platforms without one.
/// </summary>
public interface IWindows3 {
	bool isPenAvailable ();
}
