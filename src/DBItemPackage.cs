/// <summary>
/// A plain data holder whose constructor copies its six arguments into the public fields unchanged,
/// with no checks.
/// </summary>
public class DBItemPackage
{
	public int id;
	public string title;
	public string name;
	public int starUnlock;
	public int starCurrent;
	public int isUnlock;

	public DBItemPackage (int id, string title, string name, int starUnlock, int starCurrent, int isUnlock)
	{
		this.id = id;
		this.title = title;
		this.name = name;
		this.starUnlock = starUnlock;
		this.starCurrent = starCurrent;
		this.isUnlock = isUnlock;
	}
}
