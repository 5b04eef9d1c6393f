/// <summary>
/// A plain data holder whose constructor copies its five arguments into the public fields
/// unchanged, with no checks.
/// </summary>
public class DBItemLevel
{
	public int id;
	public string name;
	public int star;
	public int isPlay;
	public int idPackage;

	public DBItemLevel (int id, string name, int star, int isPlay, int idPackage)
	{
		this.id = id;
		this.name = name;
		this.star = star;
		this.isPlay = isPlay;
		this.idPackage = idPackage;
	}
}
