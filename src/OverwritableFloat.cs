/// <summary>
/// A float a level can override: value is the override while one is set, else the base value.
/// </summary>
public class OverwritableFloat {
	
	public float baseValue;
	bool overwritten;
	float overwriteValue;
	
	public OverwritableFloat (float baseValue) {
		this.baseValue = baseValue;
	}
	
	public float value {
		get { return overwritten ? overwriteValue : baseValue; }
	}
	
	public void SetOverwrite (float value) {
		overwriteValue = value;
		overwritten = true;
	}
	
	public void Disable () {
		overwritten = false;
	}
}
